/*
 * Page that creates a new wallet as soon as it loads and shows its seed read-only, with a copy
 * button, so the user can save it. Initialization builds an AddWalletCommand from the generated
 * wallet. Pressing Next stores that command in session storage and navigates to the wallet wizard,
 * also passing the command along. The footer markup comes from RenderFooter, and OnNextClickAsync
 * depends on _command having been built during initialization.
 */
using ZenriTro.Application.Commands.Wallets;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Domain.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Sections;
using Wallet.Ex.XRPL.Models;
using Wallet.Storage.Storage;
using Wallet.UI.App.Layout;

namespace Wallet.UI.App.Pages.Settings.Wallets;

[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
[Route("/settings/wallets/add")]
public partial class Add : PageBase<object>
{
    [Inject] private IWalletsService _walletService { get; set; }
    [Inject] private ISessionStorageService _sessionStorageService { get; set; }

    /// <summary>
    /// All three fields are null! until OnPageInitializedAsync assigns them.
    /// </summary>
    private XrplWallet _wallet = null!;
    private string walletSeed = null!;
    private AddWalletCommand _command = null!;

    protected override async ValueTask OnPageInitializedAsync()
    {
        // Each call generates a fresh wallet, so every initialization shows a different seed.
        _wallet = await _walletService.Generate();
        walletSeed = _wallet.Seed;

        // The seed itself is the key value, marked as a Secret key type; the algorithm and
        // derivation path come from the generated wallet unchanged.
        _command = new AddWalletCommand
        {
            ClassicAddress = _wallet.ClassicAddress,
            KeyValue = _wallet.Seed,
            KeyType = AccountKeyType.Secret,
            Algorithm = _wallet.Algorithm,
            DerivationPath = _wallet.DerivationPath
        };
    }

    private void OnBackClick()
    {
        appNavigation.Back();
    }

    private async Task OnNextClickAsync()
    {
        // The command is saved under the AddNewWallet key before navigating, so later steps can
        // read it back from session storage as well as from the navigation argument.
        await _sessionStorageService.SetAsync(ZenriTro.Application.Constants.SessionStorageKeys.AddNewWallet, _command);
        appNavigation.GoTo("settings/wallets/wizard?showAlghoritm=true", _command);
    }

    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<Wallet.UI.Components.PageHeader.PageHeader>(0);
        __builder.AddComponentParameter(1, "Title", "Add wallet");
        __builder.AddComponentParameter(2, "Header", "Add wallet");
        __builder.AddComponentParameter(3, "ShowBackButton", true);
        __builder.CloseComponent();
        __builder.AddMarkupContent(4, "\r\n\r\n");
        __builder.AddMarkupContent(5, "<div class=\"text-center pb-16 sticky-top\"><h1 class=\"font-18\">Seed</h1>\r\n    <h2 class=\"font-14 text-secondary\">Please copy and save your account seed</h2></div>\r\n");

        __builder.OpenComponent<Wallet.UI.Components.TextBox.TextBox>(6);
        // Value is passed without ValueChanged, so the text box only displays the seed.
        __builder.AddComponentParameter(7, "Value", walletSeed);
        __builder.AddComponentParameter(8, "ShowCopyToClipboardButton", true);
        __builder.AddComponentParameter(9, "ReadOnly", true);
        __builder.CloseComponent();
        __builder.AddMarkupContent(10, "\r\n\r\n");

        __builder.OpenComponent<SectionContent>(11);
        __builder.AddComponentParameter(12, "SectionName", "footer");
        __builder.AddAttribute(13, "ChildContent", (RenderFragment)RenderFooter);
        __builder.CloseComponent();
    }
}
