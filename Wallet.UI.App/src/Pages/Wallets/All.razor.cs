/*
 * Authorized page that loads the wallet folder tree into Model when it initializes and lets the
 * user pick a wallet, saving it as current and then navigating back.
 */
using ZenriTro.Application.Dtos.Wallet;
using ZenriTro.Application.Services.Wallet;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Wallet.UI.App.Layout;

namespace Wallet.UI.App.Pages.Wallets;

[Route("/wallets/all")]
[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
public partial class All : PageBase<List<WalletFolderWithWalletDto>>
{
    [Inject]
    private IWalletsService _walletService { get; set; }

    protected override async ValueTask OnPageInitializedAsync()
    {
        Model = await _walletService.GetTreeAsync(false);
    }

    protected async Task SetActiveWalletAndBack(int activeWalletId)
    {
        await _walletService.SetCurrentWalletIdAsync(activeWalletId);
        // Runs only after the awaited save completes, so navigation does not race the
        // current-wallet update.
        appNavigation.Back();
    }
}
