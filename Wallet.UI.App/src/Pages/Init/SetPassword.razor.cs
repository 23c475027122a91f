/*
 * Takes the passcode through two PasscodeFrame callbacks. The first keeps the entry and switches
 * the CSS class to show the confirmation frame. The second compares the two entries, then stores
 * the passcode, signs in, marks the auth state as signed in and navigates to wallet creation.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Providers;
using Wallet.UI.Components.PasscodeFrame;
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.Settings;

namespace Wallet.UI.App.Pages.Init;

/// <summary>
/// First-run passcode: entered twice, stored, the user signed in, then on to wallet creation.
/// </summary>
[Route("/init/set-password")]
[Layout(typeof(LayoutSimple))]
public partial class SetPassword : PageBase<object>
{
    [Inject] private ISystemService _systemService { get; set; }

    [Inject] private IAuthService _authService { get; set; }

    [Inject] private AuthenticationStateProvider authStateProvider { get; set; }

    [Inject] private NavigationManager navManager { get; set; }

    private string animationClass;

    private string _newPassword;

    public SetPassword()
    {
        pageFlags = PageFlags.NotAffectedByCheckInit;
    }

    protected async Task OnNewPasswordWasSetCallbackAsync(PasscodeFrameValueSetEventArgs args)
    {
        _newPassword = args.Value;
        // The frame accepts no digits until it is cleared, so it is emptied before the next entry.
        await args.Sender.ClearAsync();

        // The wrapper class shows the confirmation frame.
        animationClass = "change-password-2";
        StateHasChanged();
    }

    protected async Task OnConfirmPasswordWasSetCallbackAsync(PasscodeFrameValueSetEventArgs args)
    {
        if (args.Value != _newPassword)
        {
            // On a mismatch the frame is emptied and marked as rejected; the first entry is kept,
            // so the user retypes only the confirmation.
            await args.Sender.ClearAsync(showError: true);
            return;
        }

        await ExecuteAsync(async () =>
        {
            await _systemService.SetPasswordAsync(args.Value);
            await _authService.AuthenticateAsync(args.Value);
            await args.Sender.ClearAsync(false);
            ((AuthStateProvider)authStateProvider).NotifyUserAuthentication();
            navManager.NavigateTo("/settings/wallets/new", false, false);
        });
    }
}
