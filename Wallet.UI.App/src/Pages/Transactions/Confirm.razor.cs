/*
 * Confirmation page for a pending transaction or connection request. On initialization it loads
 * the transaction details saved in session storage, fills the model, matches the destination
 * against the user's own wallets, sets the default fee and copies the transaction into a sign
 * command. With no saved details it reports an error and returns home. Choosing a fee rewrites the
 * command's fee. Swiping the footer button approves a session proposal, signs and answers a
 * connected app's request, or signs directly; a signed result opens the completion page.
 */
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.Wallet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using System.Collections.Generic;
using System.Threading.Tasks;
using DRAROVIO.Application.Core;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Images.Ex.Services;
using Wallet.Storage.Storage;
using Wallet.UI.App.Components;
using Wallet.UI.App.Models.Transaction;
using Wallet.UI.Components.DropDown;
using Wallet.UI.Components.GradientBox;
using Wallet.UI.Components.GradientButton;
using Wallet.UI.Components.PageHeader;
using Wallet.UI.Components.SeparatedText;
using Wallet.UI.Components.SwipeButton;
using Wallet.UI.Components.Label;
using ZenriTro.Application.Services.Transactions;
using ZenriTro.Application.Services.WalletConnect;
using Wallet.UI.App.Layout;
using ZenriTro.Application.Services.Snackbar;
using Reown.Core.Network.Models;

namespace Wallet.UI.App.Pages.Transactions;

/// <summary>
/// Only authorized users can reach this route, and it uses the fixed-footer layout; the swipe
/// button is sent to the footer section at the end of BuildRenderTree.
/// </summary>
[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
[Route("/transaction/confirm")]
public class Confirm : PageBase<TransactionConfirmModel>
{
    #region Data members

    [Inject]
    private IWalletsService _walletService { get; set; } = null!;

    [Inject]
    private ITransactionService _transactionService { get; set; } = null!;

    [Inject]
    private IWalletConnectService _walletConnectService { get; set; } = null!;

    [Inject]
    private ISessionStorageService _sessionStorageService { get; set; } = null!;

    [Inject]
    private ImageService _imageService { get; set; } = null!;

    /// <summary>
    /// Assigned by the component reference capture in BuildRenderTree, and only when the fee
    /// section is rendered; until then it is null despite the initializer, so it may only be read
    /// when ShowTransactionFee is true.
    /// </summary>
    private DropDown<TransactionFeeDto> transactionFeeDropDown { get; set; } = null!;

    /// <summary>
    /// Starts empty and is filled in OnPageInitializedAsync; it feeds both the destination lookup
    /// and the Sign with drop-down.
    /// </summary>
    private List<WalletDto> myWallets = new();

    /// <summary>
    /// Receives the saved transaction during initialization, has its fee rewritten by
    /// OnSelectionChanged, and is what SignAsync receives on both signing paths.
    /// </summary>
    private TransactionSignCommand command = new();

    #endregion Data members

    public Confirm()
    {
        // Marks the page for the base class as one requiring an authorized user, alongside the
        // Authorize attribute.
        pageFlags = PageFlags.Authorized;
    }
    
    protected override async ValueTask OnPageInitializedAsync()
    {
        var tran = await _sessionStorageService.GetAsync<TransactionDetailsDto>(SessionStorageKeys.TransactionDetails);

        // Without saved details there is nothing to confirm, so an error message is shown and the
        // user is sent home instead of seeing an empty review.
        if (tran is null)
        {
            snackbarService.AddMessage(SnackMessageType.Error, "Error", "Something went wrong");
            appNavigation.GoTo("/");
        }
        else
        {
            myWallets = await _walletService.GetAllAsync();

            Model.Update(tran);

            // Matching is an exact address comparison. If the destination equals one of the user's
            // wallet addresses, that wallet's name and color are shown instead of a bare address.
            var myDestinationWallet = myWallets.FirstOrDefault(x => x.Address == tran.Destination);

            if (myDestinationWallet is not null)
            {
                Model.UpdateDestination(myDestinationWallet.Address, myDestinationWallet.Name, myDestinationWallet.Color);
            }
            else if (!string.IsNullOrWhiteSpace(tran.Destination))
            {
                // For an outside address, an avatar generated from the address string becomes the
                // icon and the description stays empty. A blank or missing destination leaves the
                // model's destination untouched.
                var avatar = _imageService.GeneratePixelatedCircleBase64String(tran.Destination, 28, 3);

                Model.UpdateDestination(tran.Destination, string.Empty, avatar);
            }

            // The default fee type is stored on the model here; OnAfterRenderAsync later selects
            // the matching entry in the fee drop-down.
            var transactionFeeType = await _transactionService.GetDefaultFeeAsync();

            Model.SetTransactionFee(transactionFeeType);

            // Prepare sign command
            command.Tx = tran.Tx;
            command.Autofill = tran.Autofill;
        }

        // Called on both paths so the page re-renders with the loaded wallets and model.
        StateHasChanged();
    }

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        // The fee drop-down reference exists only after a render in which ShowTransactionFee was
        // true, so both conditions guard the call. It runs on the first render only, selecting the
        // default fee type once.
        if (firstRender && Model.ShowTransactionFee)
        {
            transactionFeeDropDown.SelectValueByKey(Model.TransactionFeeType);
        }

        return base.OnAfterRenderAsync(firstRender);
    }

    #region Handlers

    /// <summary>
    /// Handles the swipe to accept. Three exclusive cases are checked in order: a session proposal,
    /// a request from a connected app, then a plain transaction. All of it runs inside
    /// ExecuteAsync.
    /// </summary>
    protected async Task OnSignSwiped()
    {
        await ExecuteAsync(async () =>
        {
            if (Model.Proposal is not null)
            {
                // Approval is awaited before the success message, so a failure reaches ExecuteAsync
                // and is reported instead.
                await Task.Run(async () => 
                {
                    await _walletConnectService.ApproveSessionAsync(Model.Proposal.Value, Model.Account);
                    snackbarService.AddMessage(SnackMessageType.Info, "Connected", $"Now you can back to the {Model.Name}");
                });
            }
            else if (Model.DAppRequest is not null)
            {
                try
                {
                    // If signing throws, nothing below runs. On success the app's request is
                    // answered with the signed transaction JSON before the result is stored and
                    // the completion page opens.
                    var tranResult = await _transactionService.SignAsync(command);

                    Model.DAppRequest.Response = new XrplSignTransactionResult()
                    {
                        tx_json = tranResult.TxJson
                    };

                    await _walletConnectService.ReturnSessionResponse(Model.DAppRequest);

                    await _sessionStorageService.SetAsync(SessionStorageKeys.TransactionResult, tranResult);
                    
                    // The result is both kept in session storage and passed with the navigation.
                    // The return skips the home navigation at the end of the lambda.
                    appNavigation.GoTo($"./transaction/complete", tranResult);
                    return;
                }
                catch (Exception ex)
                { 
                    // On any failure, including one raised while sending the success response, the
                    // exception message goes back to the app as an error and is shown to the user.
                    // Control then falls through to the home navigation.
                    Model.DAppRequest.Error = new Error()
                    {
                        Message = ex.Message
                    };

                    await _walletConnectService.ReturnSessionResponse(Model.DAppRequest); 
                
                    snackbarService.AddMessage(SnackMessageType.Error, "Exception", ex.Message);
                }
            }
            else
            {
                try
                {
                    // Same as the app branch without the response: store the result, open the
                    // completion page and return. A failure is only shown as a message.
                    var tranResult = await _transactionService.SignAsync(command);

                    await _sessionStorageService.SetAsync(SessionStorageKeys.TransactionResult, tranResult);
                    
                    appNavigation.GoTo($"./transaction/complete", tranResult);
                    return;
                }
                catch (Exception ex)
                {
                    snackbarService.AddMessage(SnackMessageType.Error, "Exception", ex.Message);
                }
            }

            // A signed transaction ends on the completion page; a proposal or a failure goes home.
            appNavigation.GoTo("/");
        });
    }

    /// <summary>
    /// Formats a fee with up to six decimals and no trailing zeros. For example, 0.000012 gives
    /// "0.000012", 1.50 gives "1.5", and 0.0000004 rounds to "0".
    /// </summary>
    private string ConvertFeeToString(decimal value) =>
        value.ToString("0.######");

    /// <summary>
    /// Keeps the model's fee type, which drives the fee label, and the command's fee in step with
    /// the picked entry.
    /// </summary>
    private void OnSelectionChanged(DropDownChangeEventArgs<TransactionFeeDto> args)
    {
        Model.SetTransactionFee(args.Item.Type);
        // An amount of zero leaves the command without a fee; any other amount becomes the fee in
        // XRP.
        command.Tx.Fee = args.Item.Amount == 0 ? null : new Currency() { ValueAsXrp = args.Item.Amount };
    }

    private async Task BackClick()
    {
        // Leaving a connected app's request marks it as cancelled by the user. The response is
        // sent on a background task without waiting, and the page goes home rather than back.
        if (Model.DAppRequest is not null)
        {
            Model.DAppRequest.Error = new Error()
            {
                Message = "Cancelled by user"
            };

            _ = Task.Run(() => _walletConnectService.ReturnSessionResponse(Model.DAppRequest));

            appNavigation.GoTo("/");
            
            return;
        }

        // Without a pending app request, the back button returns to the previous page.
        appNavigation.Back();
    }

    /// <summary>
    /// Picking a wallet changes the model's account by address; the drop-down uses the address as
    /// both key and value.
    /// </summary>
    private void AccountChanged(DropDownChangeEventArgs<WalletDto> args) =>
        Model.ChangeAccount(args.Item.Address);

    #endregion Handlers

    /// <summary>
    /// Sequence numbers identify source positions for diffing, so they must stay constant and
    /// unique within this method when the markup is edited.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<PageHeader>(0);
        __builder.AddAttribute(1, "Title", "Review transaction");
        __builder.AddAttribute(2, "Header", "Review transaction");
        __builder.AddAttribute(3, "ShowBackButton", true);
        __builder.AddAttribute(4, "OnBackButtonClick", EventCallback.Factory.Create(this, BackClick));
        __builder.CloseComponent();

        __builder.OpenElement(5, "div");
        __builder.AddAttribute(6, "class", "flex-column-24");

        __builder.OpenComponent<GradientBox>(7);
        __builder.AddAttribute(8, "Class", "confirm-page--service-box");
        __builder.AddAttribute(9, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(10, "div");
            __builder2.AddAttribute(11, "class", "confirm-page--service-header");
            __builder2.OpenElement(12, "div");
            __builder2.OpenElement(13, "img");
            __builder2.AddAttribute(14, "src", Model.Icon);
            // If the service icon fails to load, the local wallet logo is used instead. Clearing
            // onerror first stops a loop if the fallback fails as well.
            __builder2.AddAttribute(15, "onerror", "this.onerror=null; this.src='./images/wallet-logo-80.png'");
            __builder2.AddAttribute(16, "style", "height: 85px;");
            __builder2.CloseElement();
            __builder2.CloseElement();
            __builder2.OpenElement(17, "div");
            __builder2.AddAttribute(18, "class", "confirm-page--service-header-name");
            __builder2.AddContent(19, Model.Name);
            __builder2.CloseElement();
            __builder2.AddMarkupContent(20, "<div class=\"confirm-page--service-header-type\">Type</div>");
            __builder2.CloseElement();
            __builder2.OpenElement(21, "div");
            __builder2.OpenComponent<GradientButton>(22);
            __builder2.AddAttribute(23, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.AddContent(24, Model.Type);
            }));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();

        __builder.OpenComponent<DropDown<WalletDto>>(25);
        __builder.AddAttribute(26, "PopupHeaderText", "Choose wallet");
        __builder.AddAttribute(27, "Label", "Sign with");
        __builder.AddAttribute(28, "KeyField", new Func<WalletDto, object>(itm => itm.Address));
        __builder.AddAttribute(29, "TextField", new Func<WalletDto, string>(x => x.Name));
        __builder.AddAttribute(30, "ValueField", new Func<WalletDto, object>(x => x.Address));
        __builder.AddAttribute(31, "Items", myWallets);
        // Preselects the wallet whose address equals Model.Account. The picker is disabled when
        // the model forbids changing the account.
        __builder.AddAttribute(32, "ActiveItemKeyValue", (object)Model.Account);
        __builder.AddAttribute(33, "Disabled", Model.DisableChangeAccount);
        __builder.AddAttribute(34, "OnSelectionChanged", EventCallback.Factory.Create<DropDownChangeEventArgs<WalletDto>>(this, AccountChanged));
        __builder.AddAttribute(35, "ComponentStyle", "height: 56px;");
        // The selected entry and the list entries render the same wallet title. The
        // null-conditionals pass nulls when no item is set.
        __builder.AddAttribute(36, "ActiveTemplate", (RenderFragment<DropDownItem<WalletDto>>)(itm => (__builder2) =>
        {
            __builder2.OpenComponent<WalletTitle>(37);
            __builder2.AddAttribute(38, "Icon", itm.Item?.Color);
            __builder2.AddAttribute(39, "Issuer", itm.Item?.Name);
            __builder2.AddAttribute(40, "Address", itm.Item?.Address);
            __builder2.CloseComponent();
        }));
        __builder.AddAttribute(41, "ItemTemplate", (RenderFragment<DropDownItem<WalletDto>>)(itm => (__builder2) =>
        {
            __builder2.OpenComponent<WalletTitle>(42);
            __builder2.AddAttribute(43, "Icon", itm.Item?.Color);
            __builder2.AddAttribute(44, "Issuer", itm.Item?.Name);
            __builder2.AddAttribute(45, "Address", itm.Item?.Address);
            __builder2.CloseComponent();
        }));
        __builder.CloseComponent();

        // The destination, description and fee blocks each render only when the model's matching
        // flag is set.
        if (Model.ShowDestination)
        {
            __builder.OpenElement(46, "div");
            __builder.AddMarkupContent(47, "<label class=\"form-label text-secondary font-12\">Destination</label>");
            __builder.OpenElement(48, "div");
            __builder.AddAttribute(49, "class", "box p-round-12");
            __builder.OpenComponent<WalletTitle>(50);
            __builder.AddAttribute(51, "Icon", Model.Destination.Icon);
            __builder.AddAttribute(52, "Issuer", Model.Destination.Description);
            __builder.AddAttribute(53, "Address", Model.Destination.Account);
            __builder.CloseComponent();
            __builder.CloseElement();
            __builder.CloseElement();
        }

        if (Model.ShowDescription)
        {
            __builder.OpenElement(54, "div");
            __builder.AddAttribute(55, "class", "separated-detail-box  overflow-hidden");
            __builder.OpenElement(56, "div");
            __builder.AddAttribute(57, "class", "confirm-page--transaction-fee-warning");
            __builder.AddContent(58, Model.Description);
            __builder.CloseElement();
            __builder.CloseElement();
        }

        __builder.OpenElement(59, "div");
        __builder.AddAttribute(60, "class", "separated-detail-box  overflow-hidden");
        foreach (var detail in Model.Details)
        {
            __builder.OpenElement(61, "div");
            __builder.AddAttribute(62, "class", "overflow-hidden");
            __builder.OpenElement(63, "div");
            __builder.AddAttribute(64, "class", "flex-fill");
            __builder.AddContent(65, detail.Key);
            __builder.CloseElement();
            __builder.OpenComponent<SeparatedText>(66);
            __builder.AddAttribute(67, "Value", detail.Value);
            __builder.CloseComponent();
            __builder.CloseElement();
        }
        __builder.CloseElement();

        if (Model.ShowTransactionFee)
        {
            __builder.OpenElement(68, "div");
            __builder.AddAttribute(69, "class", "flex-column-8");
            __builder.OpenElement(70, "label");
            __builder.AddAttribute(71, "class", "text-secondary font-12 transaction-fee-row");
            __builder.AddMarkupContent(72, "<span>Transaction fee</span>");
            __builder.OpenComponent<Label>(73);
            __builder.AddAttribute(74, "Text", Model.TransactionFeeType.ToString());
            __builder.AddAttribute(75, "Type", Model.TransactionFeeLabelType);
            __builder.CloseComponent();
            __builder.CloseElement();

            __builder.OpenComponent<DropDown<TransactionFeeDto>>(76);
            __builder.AddAttribute(77, "KeyField", new Func<TransactionFeeDto, object>(itm => itm.Type));
            // Items are keyed by fee type, which is why OnAfterRenderAsync can select an entry by
            // TransactionFeeType.
            __builder.AddAttribute(78, "Items", Data.TransactionFees);
            __builder.AddAttribute(79, "ActiveItemKeyValue", Model.TransactionFeeType);
            __builder.AddAttribute(80, "OnSelectionChanged", EventCallback.Factory.Create<DropDownChangeEventArgs<TransactionFeeDto>>(this, OnSelectionChanged));
            __builder.AddAttribute(81, "ButtonClass", "confirm-page--fee-button");
            __builder.AddAttribute(82, "PopupHeaderText", "Choose fee");
            __builder.AddAttribute(83, "ActiveTemplate", (RenderFragment<DropDownItem<TransactionFeeDto>>)(itm => (__builder2) =>
            {
                // The Auto entry shows only its name, never an amount; other entries show the
                // formatted amount followed by XRP.
                if (itm.Item.Type == TransactionFeeTypes.Auto)
                {
                    __builder2.AddMarkupContent(84, "Auto");
                    return;
                }

                __builder2.AddContent(85, ConvertFeeToString(itm.Item.Amount));
                __builder2.AddMarkupContent(86, " XRP");
            }));
            __builder.AddAttribute(87, "ItemTemplate", (RenderFragment<DropDownItem<TransactionFeeDto>>)(itm => (__builder2) =>
            {
                __builder2.OpenElement(88, "div");
                __builder2.AddAttribute(89, "class", "confirm-page--fee-item");
                __builder2.OpenElement(90, "div");
                __builder2.AddAttribute(91, "class", "confirm-page--fee-item-rate");
                __builder2.AddContent(92, itm.Item.Type.ToString());
                __builder2.CloseElement();
                if (itm.Item.Type != TransactionFeeTypes.Auto)
                {
                    __builder2.OpenElement(93, "div");
                    // The CSS class ends with the lowercased fee type name, so each non-Auto type
                    // can be styled on its own.
                    __builder2.AddAttribute(94, "class", "confirm-page--fee-item-value confirm-page--fee-item-value-" + itm.Item.Type.ToString().ToLower());
                    __builder2.AddContent(95, ConvertFeeToString(itm.Item.Amount));
                    __builder2.AddMarkupContent(96, " XRP");
                    __builder2.CloseElement();
                }
                __builder2.CloseElement();
            }));
            __builder.AddComponentReferenceCapture(97, value => transactionFeeDropDown = (DropDown<TransactionFeeDto>)value);
            __builder.CloseComponent();
            __builder.CloseElement();
        }

        __builder.CloseElement();

        // SectionContent sends this swipe button to the section named footer, so it appears where
        // that section's outlet is placed rather than in the page body. A completed swipe calls
        // OnSignSwiped.
        __builder.OpenComponent<SectionContent>(98);
        __builder.AddAttribute(99, "SectionName", "footer");
        __builder.AddAttribute(100, "ChildContent", (RenderFragment)((__builder2) =>
        {
            __builder2.OpenElement(101, "div");
            __builder2.AddAttribute(102, "class", "container-fluid");
            __builder2.OpenComponent<SwipeButton>(103);
            __builder2.AddAttribute(104, "OnSwiped", EventCallback.Factory.Create(this, OnSignSwiped));
            __builder2.AddAttribute(105, "ChildContent", (RenderFragment)((__builder3) =>
            {
                __builder3.AddContent(106, "Slide to accept");
            }));
            __builder2.CloseComponent();
            __builder2.CloseElement();
        }));
        __builder.CloseComponent();
    }
}
