/*
 * Collects the folder, description, algorithm and classic address for an `AddWalletCommand`, then
 * saves it through `IWalletsService`. Initialization loads folders and algorithms and picks the
 * command. Read-only mode starts with a fresh command; otherwise the command is restored from
 * session storage under `AddNewWallet`, where `OnNewFolderClick` also parks it before leaving for
 * the folder page. The dropdowns and text boxes write straight back into `command` through
 * callbacks. On Create, the folder selection is checked through the captured dropdown reference.
 * In read-only mode the typed address is also checked through `GetTransferInfoAsync`. The wallet
 * is then added, made current, and the page navigates home.
 */
using ZenriTro.Application.Commands.Wallets;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Algorithm;
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.Snackbar;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Services.Xrpl;
using ZenriTro.Domain.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Wallet.Storage.Storage;
using Wallet.UI.App.Layout;
using Wallet.UI.Components.DropDown;
using Wallet.UI.Components.PageHeader;
using Wallet.UI.Components.TextBox;

namespace Wallet.UI.App.Pages.Settings.Wallets;

[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
[Route("/settings/wallets/wizard")]
public class Wizard : PageBase<object>
{
    [Inject] private NavigationManager _navigationManager { get; set; }
    [Inject] private ISessionStorageService _sessionStorageService { get; set; }
    [Inject] private IWalletFolderService _walletFolderService { get; set; }
    [Inject] private IWalletsService _walletService { get; set; }
    [Inject] private IXrplClientService _xrplService { get; set; }

    /// <summary>
    /// Besides choosing a fresh or restored command, this flag makes the address box editable,
    /// because the user types the address of a read-only account.
    /// </summary>
    [SupplyParameterFromQuery(Name = "readonly")]
    private bool _isReadonlyAccount { get; set; }

    /// <summary>
    /// The query key is bound exactly as spelled. It only controls whether the algorithm dropdown
    /// is visible.
    /// </summary>
    [SupplyParameterFromQuery(Name = "showAlghoritm")]
    private bool _showAlgorithm { get; set; }

    [SupplyParameterFromQuery(Name = "folderId")]
    private int? _folderId { get; set; }
    

    private List<WalletFolderDto> _folders;
    private List<AlgorithmDto> _algorithms;
    /// <summary>
    /// The command stays null until initialization assigns it, and rendering skips the whole form
    /// while it is null.
    /// </summary>
    private AddWalletCommand command { get; set; }
    /// <summary>
    /// This reference is filled by the reference capture during rendering and read in
    /// `OnCreateClickAsync`.
    /// </summary>
    private DropDown<WalletFolderDto> foldersDropDown;

    public Wizard()
    {
        pageFlags = PageFlags.WalletRequired;
    }

    protected override async ValueTask OnPageInitializedAsync()
    {
        _folders = await _walletFolderService.GetAllAsync();
        _algorithms = _walletService.GetAlgorithms();
        
        if (_isReadonlyAccount)
        {
            command = new AddWalletCommand();
        }
        else
        {
            // A command parked here by `OnNewFolderClick` comes back with its earlier field
            // values, so the user resumes where they left off.
            command = await _sessionStorageService.GetAsync<AddWalletCommand>(SessionStorageKeys.AddNewWallet);    
        }
        
        var defaultFolder = (await _walletFolderService.GetAllAsync()).FirstOrDefault();
        // The query value wins, then the first folder, then -1. For example, with no `folderId`
        // and folders with ids 3 and 5 the result is 3; with no folders it is -1.
        command.FolderId = _folderId ?? defaultFolder?.Id ?? -1;
    }

    /// <summary>
    /// Both flags start true so no error shows until Create is pressed.
    /// </summary>
    private bool isFolderValid = true;
    private bool isWalletNumberValid = true;

    private async Task OnAlgorithmChanged(DropDownChangeEventArgs<AlgorithmDto> args)
    {
        // The cast works because the algorithm dropdown's `KeyField` returns `AlgorithmDto.Id`.
        command.Algorithm = (string)args.Key;

        // For seed keys the address is re-derived from the same seed with the new algorithm, so
        // the shown wallet number matches the chosen algorithm.
        if (command.KeyType == AccountKeyType.Seed)
        {
            var xrplWallet = await _xrplService.WalletFromSeed(command.KeyValue, command.Algorithm);
            command.ClassicAddress = xrplWallet.ClassicAddress;
        }
    }

    private void OnFolderChanged(DropDownChangeEventArgs<WalletFolderDto> args)
    {
        // The key is the boxed `folder.Id` returned by `KeyField`, hence the `int` cast.
        command.FolderId = (int)args.Key;
    }

    private async Task OnNewFolderClick()
    {
        // Both the command and the current URI are saved before navigating, so the folder page can
        // return here and initialization can restore the command.
        await _sessionStorageService.SetAsync(SessionStorageKeys.AddNewWallet, command);
        await _sessionStorageService.SetAsync(SessionStorageKeys.CallbackUrl, _navigationManager.Uri);
        
        appNavigation.GoTo("settings/wallets/add-folder", command);
    }

    private async Task OnBackClickAsync()
    {
        appNavigation.Back();
    }

    private async Task OnCreateClickAsync()
    {
        // The dropdown reference is captured during rendering. An empty selection marks the field
        // invalid and stops before anything is saved.
        isFolderValid = foldersDropDown.ActiveItem != null;
        // The address flag is reset so an error from an earlier attempt clears before the new
        // checks run.
        isWalletNumberValid = true;

        if (!isFolderValid)
            return;

        if (_isReadonlyAccount)
        {
            // A lookup result with a blank `ClassicAddress` marks the typed wallet number invalid
            // and stops before saving.
            var result = await _walletService.GetTransferInfoAsync(command.ClassicAddress);
            isWalletNumberValid = !string.IsNullOrWhiteSpace(result.ClassicAddress);
            
            if(!isWalletNumberValid)
                return;
        }
        
        try
        {
           // `SetCurrentWalletIdAsync` needs the id of the saved wallet, so it must run after
           // `AddAsync`.
           var wallet = await _walletService.AddAsync(command);
           await _walletService.SetCurrentWalletIdAsync(wallet.Id);    
        }
        catch (Exception e)
        {
            // The error is reported, but the navigation below still runs, so the page is left
            // after a failure too.
            snackbarService.AddMessage(SnackMessageType.Error, "Error", e.Message);
            Console.WriteLine(e.Message);
        }
        
        appNavigation.GoTo("/");
    }

    /// <summary>
    /// Sequence numbers are fixed per source position for Blazor's diffing, so new frames need new
    /// unique literals rather than computed ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Title", "Wallet information");
        builder.AddComponentParameter(2, "Header", "Create an account");
        builder.AddComponentParameter(3, "ShowBackButton", true);
        builder.CloseComponent();

        if (command != null)
        {
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "flex-column-24");
            builder.AddMarkupContent(6, "<h2 class=\"text-center font-18 m-0\">Wallet information</h2>\r\n        ");

            builder.OpenComponent<DropDown<WalletFolderDto>>(7);
            builder.AddComponentParameter(8, "Label", "Folder");
            builder.AddComponentParameter(9, "PopupHeaderText", "Select folder");
            // The folder `Id` is the key, which is what `ActiveItemKeyValue` (`command.FolderId`)
            // is matched against.
            builder.AddComponentParameter(10, "KeyField", new Func<WalletFolderDto, object>(folder => folder.Id));
            builder.AddComponentParameter(11, "ValueField", new Func<WalletFolderDto, object>(folder => folder.Name));
            builder.AddComponentParameter(12, "Items", _folders);
            builder.AddComponentParameter(13, "ActiveItemKeyValue", command.FolderId);
            builder.AddComponentParameter(14, "OnSelectionChanged",
                EventCallback.Factory.Create<DropDownChangeEventArgs<WalletFolderDto>>(this, OnFolderChanged));
            builder.AddComponentParameter(15, "IsValid", isFolderValid);
            // The active template null-checks `item` because nothing may be selected yet.
            builder.AddAttribute(16, "ActiveTemplate", new RenderFragment<DropDownItem<WalletFolderDto>>(item => content =>
            {
                content.AddContent(17, item?.Item?.Name);
            }));
            builder.AddAttribute(18, "ItemTemplate", new RenderFragment<DropDownItem<WalletFolderDto>>(item => content =>
            {
                content.AddContent(19, item.Item?.Name);
            }));
            // This header renders a button inside the dropdown that leads to creating a folder
            // through `OnNewFolderClick`.
            builder.AddAttribute(20, "DropDownContentHeader", new RenderFragment(header =>
            {
                header.OpenElement(21, "button");
                header.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnNewFolderClick));
                header.AddAttribute(23, "class", "btn btn-dark btn-ex mt-2 w-100 text-start icon icon-add");
                header.AddAttribute(24, "style", "background-position-y: center; background-position-x: 10px; padding-left: 40px; height: 56px; background-color: #1B1B1B;");
                header.AddMarkupContent(25, "\r\n                    Add to a new folder\r\n                ");
                header.CloseElement();
            }));
            // The captured instance lets `OnCreateClickAsync` read `ActiveItem` directly, instead
            // of trusting `command.FolderId`.
            builder.AddComponentReferenceCapture(26, reference => foldersDropDown = (DropDown<WalletFolderDto>)reference);
            builder.CloseComponent();
            builder.AddMarkupContent(27, "\r\n        ");

            builder.OpenComponent<TextBox>(28);
            builder.AddComponentParameter(29, "Label", "Create short info for this wallet - for ex Main or so on");
            builder.AddComponentParameter(30, "Placeholder", "example: Main");
            builder.AddComponentParameter(31, "Value", command.Description);
            builder.AddComponentParameter(32, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => command.Description = value));
            builder.CloseComponent();
            builder.AddMarkupContent(33, "\r\n        ");

            builder.OpenComponent<DropDown<AlgorithmDto>>(34);
            builder.AddComponentParameter(35, "Label", "Algorithm");
            builder.AddComponentParameter(36, "PopupHeaderText", "Select algorithm");
            builder.AddComponentParameter(37, "KeyField", new Func<AlgorithmDto, object>(algorithm => algorithm.Id));
            builder.AddComponentParameter(38, "ValueField", new Func<AlgorithmDto, object>(algorithm => algorithm.Name));
            builder.AddComponentParameter(39, "Items", _algorithms);
            // The algorithm is stored as the string key of the selected `AlgorithmDto`, matching
            // the cast in `OnAlgorithmChanged`.
            builder.AddComponentParameter(40, "ActiveItemKeyValue", command.Algorithm);
            builder.AddComponentParameter(41, "OnSelectionChanged",
                EventCallback.Factory.Create<DropDownChangeEventArgs<AlgorithmDto>>(this, OnAlgorithmChanged));
            builder.AddComponentParameter(42, "Visible", _showAlgorithm);
            builder.AddAttribute(43, "ActiveTemplate", new RenderFragment<DropDownItem<AlgorithmDto>>(item => content =>
            {
                content.AddContent(44, item?.Item?.Name);
            }));
            builder.AddAttribute(45, "ItemTemplate", new RenderFragment<DropDownItem<AlgorithmDto>>(item => content =>
            {
                content.AddContent(46, item.Item?.Name);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(47, "\r\n        ");

            builder.OpenComponent<TextBox>(48);
            builder.AddComponentParameter(49, "Label", "Wallet number");
            builder.AddComponentParameter(50, "ShowCopyToClipboardButton", true);
            // The box is editable only for read-only accounts. Otherwise the address comes from
            // the command or from `OnAlgorithmChanged`.
            builder.AddComponentParameter(51, "ReadOnly", !_isReadonlyAccount);
            builder.AddComponentParameter(52, "IsValid", isWalletNumberValid);
            builder.AddComponentParameter(53, "Value", command.ClassicAddress);
            builder.AddComponentParameter(54, "ValueChanged",
                EventCallback.Factory.Create<string>(this, value => command.ClassicAddress = value));
            builder.CloseComponent();

            builder.CloseElement();
        }

        // The buttons are sent to the layout's `footer` section, so they render in the fixed
        // footer outside the scrolling form.
        builder.OpenComponent<SectionContent>(55);
        builder.AddComponentParameter(56, "SectionName", "footer");
        builder.AddAttribute(57, "ChildContent", new RenderFragment(footer =>
        {
            footer.OpenElement(58, "div");
            footer.AddAttribute(59, "class", "d-flex p-round-16 btn-block");

            footer.OpenElement(60, "div");
            footer.AddAttribute(61, "class", "w-50");
            footer.OpenElement(62, "button");
            footer.AddAttribute(63, "class", "btn btn-dark btn-ex w-100");
            footer.AddAttribute(64, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnBackClickAsync));
            footer.AddContent(65, "Back");
            footer.CloseElement();
            footer.CloseElement();

            footer.AddMarkupContent(66, "\r\n        ");

            footer.OpenElement(67, "div");
            footer.AddAttribute(68, "class", "w-50");
            footer.OpenElement(69, "button");
            footer.AddAttribute(70, "class", "btn btn-success btn-ex w-100");
            // Create runs the validation and save flow even while the form is hidden because
            // `command` is still null.
            footer.AddAttribute(71, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCreateClickAsync));
            footer.AddContent(72, "Create");
            footer.CloseElement();
            footer.CloseElement();

            footer.CloseElement();
        }));
        builder.CloseComponent();
    }
}
