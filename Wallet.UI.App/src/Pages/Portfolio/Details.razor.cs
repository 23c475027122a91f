/*
 * A routed page for one portfolio token, addressed by the route id. On initialization it loads the
 * token overview and creates trustline and offer services for the current wallet. Offers,
 * trustlines and token info load only when their tab is first opened. Cancelling or editing an
 * offer builds a transaction, saves it in session storage and navigates to the confirm page. All
 * state lives in Model, and the services must exist, which happens in OnPageInitializedAsync,
 * before any tab or order handler runs.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Threading;
using System.Threading.Tasks;
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Offers;
using ZenriTro.Application.Dtos.Portfolio;
using ZenriTro.Application.Dtos.Tokens;
using ZenriTro.Application.Services.Offers;
using ZenriTro.Application.Services.Portfolio;
using ZenriTro.Application.Services.Transactions;
using ZenriTro.Application.Services.Trustlines;
using ZenriTro.Application.Services.Wallet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using AlvaRia.Logging;
using Wallet.Storage.Storage;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Mappers;
using Wallet.UI.App.Models.Offers;
using Wallet.UI.App.Models.Portfolio;
using Wallet.UI.Core.Services;
using Wallet.UI.Components.PageHeader;
using Wallet.Ex.XRPL.XrplHelpers.Currency;
using Wallet.UI.Components.Placeholder;
using Wallet.UI.Components.SeparatedText;
using Wallet.UI.Components.Tabs;
using Microsoft.AspNetCore.Components.Sections;
using Wallet.UI.App.Components.Common;
using XRPL_Helper.Extensions;
using Wallet.UI.App.Pages.Offers.Components;
using Wallet.UI.Components.RepeatableContent;

namespace Wallet.UI.App.Pages.Portfolio;

[Authorize]
[Layout(typeof(LayoutSimpleWithPadding))]
[Route("/portfolio/{id}")]
public partial class Details : PageBase<PortfolioDetailsModel>
{
    /// <summary>
    /// Compared against args.ActiveTabId in OnTabChanged to choose which data to load.
    /// </summary>
    private const string TabOverviewId = "overview";
    private const string TabOffersId = "offers";
    private const string TabTokenInfoId = "token-info";

    private string _activeTabName = null!;
    /// <summary>
    /// Opened by OrderEditClick only after the chosen offer has been loaded into the model.
    /// </summary>
    private OfferWizardModal offerWizardModal = null!;

    [Inject] private IWalletsService walletsService { get; set; } = null!;
    [Inject] private IPortfolioService portfolioService { get; set; } = null!;
    [Inject] private ITransactionService transactionService { get; set; } = null!;
    [Inject] private ISessionStorageService sessionStorageService { get; set; } = null!;
    [Inject] private IClipboardService clipboard { get; set; } = null!;
    [Parameter] public string Id { get; set; } = null!;
    
    /// <summary>
    /// Both services stay null until OnPageInitializedAsync assigns them, and OnTabChanged
    /// dereferences them.
    /// </summary>
    private IObservableOfferServiceV2 offerService = null!;
    private IObservableTrustlineService trustlineService = null!;

    protected override async ValueTask OnPageInitializedAsync()
    {
        // Called before the lookup, because the lookup reads Model.Issuer and Model.Currency.
        Model.SetCurrency(Id);
        var dto = await portfolioService.GetByIdAsync(Model.Issuer, Model.Currency);

        Model.UpdateOverview(dto);

        var classicAddress = await walletsService.GetCurrentWalletClassicAddress();

        // The service is bound to the current wallet address and fills Model.Trustlines through
        // the mapper. No data arrives until BeginReceiveDataAsync is called in OnTabChanged.
        trustlineService = serviceActivator.GetTrustlineService<XrpCurrencyDto>(
            classicAddress,
            true,
            Model.Trustlines,
            TrustlineMappers.TrustlineItemDtoToXrpCurrencyDto,
            CancellationToken.None);
        
        // The service is scoped to this token's issuer and currency pair and writes mapped offers
        // into Model.Offers.
        offerService = serviceActivator.GetOfferService(
            classicAddress,
            Model.Issuer,
            Model.Currency,
            Model.Offers,
            OfferMappers.DetailsDtoToOfferItemModel,
            CancellationToken.None);
    }

    private async Task OnTabChanged(OnTabChangedEventArgs args)
    {
        _activeTabName = args.ActiveTabId;

        if (args.ActiveTabId == TabOverviewId)
            return;

        if (args.ActiveTabId == TabOffersId)
        {
            // The IsLoaded check keeps the streams from starting again each time the user returns
            // to the offers tab. Trustlines are started before offers.
            if (!Model.Offers.IsLoaded)
            {
                await trustlineService.BeginReceiveDataAsync();
                await offerService.BeginReceiveDataAsync();
            }
        }
        else if (args.ActiveTabId == TabTokenInfoId)
        {
            if (!Model.TokenInfoLoaded)
            {
                try
                {
                    // This call takes the raw route id, where the overview lookup takes the issuer
                    // and currency pair.
                    var dto = await portfolioService.GetTokenInfoAsync(Id);
                    Model.UpdateTokenInfo(dto);
                }
                catch (Exception)
                {
                    Model.SetTokenInfoNotFound();
                }
            }
        }
    }

    private async Task CopyIssuerClick() => await clipboard.CopyToAsync(Model.Common.Issuer);
    /// <summary>
    /// Copies the currency as its XRPL currency code, while the next handler copies the readable
    /// name.
    /// </summary>
    private async Task CopyCurrencyCodeClick() => await clipboard.CopyToAsync(Model.Common.Name.XrplCurrencyValidCode());
    private async Task CopyCurrencyNameClick() => await clipboard.CopyToAsync(Model.Common.Name.CurrencyReadableName());
    
    private async Task OnNewOrderClick()
    {
    }
    
    private async Task OrderCancelClick(OfferItemModel item)
    {
        await ExecuteAsync(async () =>
        {
            // The offer is selected first because OfferForm builds the cancel command from it.
            Model.SelectOffer(item);
            
            var tran = await transactionService.OfferCancelAsync(Model.OfferForm.BuildCancelCommand());

            // The transaction is stored in session storage under the same key that OrderSaveClick
            // uses, and it is also passed to the navigation.
            await sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, tran);

            appNavigation.GoTo("./transaction/confirm", tran);
        });
    }
    
    private async Task OrderEditClick(OfferItemModel item)
    {
        // A fee stays null when that side of the offer has no issuer, so it is never looked up.
        uint? volumeFee = null;
        uint? totalFee = null;
        
        var volumeAddress = item.TakerGets.Issuer;
        if (volumeAddress is not null)
            volumeFee = await walletsService.GetTransferRateAsync(volumeAddress);
        
        var totalAddress = item.TakerPays.Issuer;
        if (totalAddress is not null)
            totalFee = await walletsService.GetTransferRateAsync(totalAddress);
        
        // The fees are stored with the selection before Show, so the modal opens with a filled
        // form.
        Model.SelectOffer(item, volumeFee, totalFee);
        offerWizardModal.Show();
    }
    
    private async Task OrderSaveClick()
    {
        await ExecuteAsync(async () =>
        {
            // This uses the form that OrderEditClick filled, so it must come after an edit
            // selection.
            var command = Model.OfferForm.BuildEditOfferCommand();

            var tran = await transactionService.OfferSetAsync(command);

            await sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, tran);

            appNavigation.GoTo("./transaction/confirm", tran);
        });
    }
}
