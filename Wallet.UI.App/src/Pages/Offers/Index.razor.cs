/*
 * Lists the current wallet's open offers and turns an edit, cancel or save into a transaction that
 * is handed to the confirmation page. Initialization looks up the wallet address, builds a
 * trustline service and an offer service for it around Model.Trustlines and Model.Offers, then
 * starts both feeds. Each list row routes edit and cancel back to this page with its own item.
 * Edit loads the issuers' transfer rates, selects the offer and opens the wizard modal, whose
 * Model.Form becomes an offer-set command on save. Both transaction paths store the result in
 * session storage before navigating.
 */
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Services.Offers;
using ZenriTro.Application.Services.Transactions;
using ZenriTro.Application.Services.Trustlines;
using ZenriTro.Application.Services.Wallet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Wallet.Storage.Storage;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Models.Offers;
using Wallet.UI.App.Pages.Offers.Components;
using Wallet.UI.App.Pages.Trustlines.Components;
using OfferMappers = Wallet.UI.App.Mappers.OfferMappers;
using TrustlineMappers = Wallet.UI.App.Mappers.TrustlineMappers;

#pragma warning restore CS8618

namespace Wallet.UI.App.Pages.Offers;

[Route("/offers")]
[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
public class Index : PageBase<OfferAllModel>
{
    #region Services

    [Inject] private IWalletsService walletsService { get; set; } = null!;

    [Inject] private ITransactionService transactionService { get; set; } = null!;

    [Inject] private ISessionStorageService sessionStorageService { get; set; } = null!;

    #endregion

    #region ChildComponent

    /// <summary>
    /// Filled by the reference capture in BuildRenderTree, so it is null until the first render;
    /// the handlers that call Show on it are reached only from rendered markup.
    /// </summary>
    private OfferWizardModal orderWizardModal;

    #endregion

    private IObservableTrustlineService trustlineService = null!;
    private IObservableOfferServiceV2 offerService = null!;

    #region Начальная загрузка страницы

    protected override async ValueTask OnPageInitializedAsync()
    {
        // The address is fetched first because both services below are created for it, so every
        // list on the page belongs to this one wallet.
        string currentWalletAddress = await walletsService.GetCurrentWalletClassicAddress();

        // The generic arguments and mappers fix the item types: trustline items arrive as
        // XrpCurrencyDto for Model.Trustlines, and offers as OfferItemModel for Model.Offers,
        // which is the type the list renders.
        trustlineService = serviceActivator
           .GetTrustlineService<XrpCurrencyDto>(currentWalletAddress,
                true,
                Model.Trustlines,
                TrustlineMappers.TrustlineItemDtoToXrpCurrencyDto);

        offerService = serviceActivator
           .GetOfferService<OfferItemModel>(currentWalletAddress, null, null, Model.Offers, OfferMappers.DetailsDtoToOfferItemModel);

        // Feeds start only after both services exist, trustlines first, each awaited in turn.
        await trustlineService.BeginReceiveDataAsync();
        await offerService.BeginReceiveDataAsync();
    }

    #endregion

    #region Обработчики на View

    private async Task OrderCancelClick(OfferItemModel item)
    {
        await ExecuteAsync(async () =>
        {
            // BuildCancelOfferCommand takes no argument, so the chosen offer reaches it only
            // through this selection; the two fee arguments stay null here, unlike the edit path.
            Model.SelectOffer(item, null, null);
            var tran = await transactionService.OfferCancelAsync(Model.BuildCancelOfferCommand());
            // The details are saved under the shared session key before GoTo, so they are already
            // stored when navigation starts; the same object is also passed to GoTo.
            await sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, tran);
            appNavigation.GoTo("./transaction/confirm", tran);
        });
    }

    private async Task OrderEditClick(OfferItemModel item)
    {
        await ExecuteAsync(async () =>
        {
            // A side's transfer rate is fetched only when that side names an issuer, otherwise its
            // fee stays null; TakerGets supplies volumeFee and TakerPays supplies totalFee.
            uint? volumeFee = null;
            uint? totalFee = null;
            string? baseIssuer = item.TakerGets.Issuer;
            if (baseIssuer != null)
                volumeFee = await walletsService.GetTransferRateAsync(baseIssuer);
            string? quoteIssuer = item.TakerPays.Issuer;
            if (quoteIssuer != null)
                totalFee = await walletsService.GetTransferRateAsync(quoteIssuer);

            Model.SelectOffer(item, volumeFee, totalFee);
            
            // The modal opens only after the selection and both rate lookups have finished, so
            // Model already holds the chosen offer.
            orderWizardModal.Show();
        });
    }

    private async Task OrderSaveClick()
    {
        await ExecuteAsync(async () =>
        {
            // Model.Form is the object bound to the wizard modal's Model parameter, so the command
            // reflects what the user entered there.
            TransactionOfferSetCommand command = Model.Form.BuildEditOfferCommand();
            var transactionDetails = await transactionService.OfferSetAsync(command);
            await sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, transactionDetails);
            appNavigation.GoTo("./transaction/confirm", transactionDetails);
        });
    }

    private void CreateNewOrderClick()
    {
        // Passing null for the offer selects no existing offer before the modal opens.
        Model.SelectOffer(null, null, null);
        orderWizardModal.Show();
    }

    #endregion

    #region Dispose

    /// <summary>
    /// Both services are disposed before the base, so their subscriptions stop feeding the page's
    /// models first. A page left or failed before its initialization made them has none to dispose.
    /// </summary>
    public override async ValueTask DisposeAsync()
    {
        trustlineService?.Dispose();
        offerService?.Dispose();
        await base.DisposeAsync();
    }

    #endregion

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
        __builder.AddComponentParameter(1, "Title", "Offers");
        __builder.AddComponentParameter(2, "Header", "Offers");
        __builder.AddComponentParameter(3, "ShowBackButton", true);
        __builder.CloseComponent();
        __builder.AddMarkupContent(4, "\r\n\r\n");
        __builder.OpenComponent<Wallet.UI.Components.RepeatableContent.RepeatableContent<OfferItemModel>>(5);
        __builder.AddComponentParameter(6, "Source", Model.Offers.Items);
        __builder.AddComponentParameter(7, "IsLoaded", Model.Offers.IsLoaded);
        __builder.AddComponentParameter(8, "Class", "flex-column-12");
        __builder.AddAttribute(9, "ItemTemplate", (RenderFragment<OfferItemModel>)((OfferItemModel item) => (__builder2) =>
        {
            __builder2.OpenComponent<OfferListItem>(10);
            __builder2.AddComponentParameter(11, "Model", item);
            // Callbacks are bound to this page, so a click runs OrderEditClick or OrderCancelClick
            // with this row's item.
            __builder2.AddComponentParameter(12, "OnEditClick", EventCallback.Factory.Create<OfferItemModel>(this, OrderEditClick));
            __builder2.AddComponentParameter(13, "OnCancelClick", EventCallback.Factory.Create<OfferItemModel>(this, OrderCancelClick));
            // Keying by the item instance lets the renderer match rows to their models when the
            // offer list changes, rather than reusing row components by position.
            __builder2.SetKey(item);
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(14, "LoadingContentTemplate", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenComponent<OfferListItemLoadingTemplate>(15);
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(16, "NoContentTemplate", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(17, "div");
            __builder2.AddAttribute(18, "class", "text-center");
            __builder2.OpenComponent<NoDataTemplate>(19);
            __builder2.AddComponentParameter(20, "IconClass", "icon-no-information");
            __builder2.AddComponentParameter(21, "Text", "No offers");
            __builder2.AddComponentParameter(22, "Description", "Use all the features of the application!");
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
        __builder.AddMarkupContent(23, "\r\n\r\n");
        __builder.OpenComponent<OfferWizardModal>(24);
        // The modal edits Model.Form, and its save button runs OrderSaveClick, which reads that
        // same form.
        __builder.AddComponentParameter(25, "Model", Model.Form);
        __builder.AddComponentParameter(26, "SaveButtonClick", EventCallback.Factory.Create(this, OrderSaveClick));
        __builder.AddComponentReferenceCapture(27, __value => orderWizardModal = (OfferWizardModal)__value);
        __builder.CloseComponent();
        __builder.AddMarkupContent(28, "\r\n\r\n");
        // The button goes into the layout's footer section rather than inline in the page body.
        __builder.OpenComponent<SectionContent>(29);
        __builder.AddComponentParameter(30, "SectionName", "footer");
        __builder.AddAttribute(31, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(32, "div");
            __builder2.AddAttribute(33, "class", "container-fluid");
            __builder2.OpenElement(34, "button");
            __builder2.AddAttribute(35, "class", "btn btn-success w-100 btn-ex");
            __builder2.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateNewOrderClick));
            __builder2.AddAttribute(37, "disabled");
            __builder2.AddAttribute(38, "style", "background: linear-gradient(90deg, #79D2CC 0%, #5ECEAB 100%) !important; color: #161616 !important;");
            __builder2.AddContent(39, "Create new order");
            __builder2.CloseElement();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
