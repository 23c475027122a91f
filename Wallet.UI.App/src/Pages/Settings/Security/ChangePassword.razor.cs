/*
 * Walks the user through three passcode entries (current, new, confirmation), each reported by a
 * passcode frame callback. The callbacks share _newPassword and animationClass. Verifying the
 * current password moves the class to change-password-2, and storing the new one moves it to
 * change-password-3. A matching confirmation saves it through the system service, shows a success
 * message and navigates back. A failed check clears the frame with an error and keeps the step.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;
using Wallet.UI.App.Layout;
using Wallet.UI.Components.PasscodeFrame;
using ZenriTro.Application.Services.Settings;
using ZenriTro.Application.Services.Snackbar;

namespace Wallet.UI.App.Pages.Settings.Security;

[Authorize]
[Layout(typeof(LayoutSimple))]
[Route("/settings/security/change-password")]
public partial class ChangePassword : PageBase<object>
{
	[Inject]
	private ISystemService _systemService { get; set; }

	[Inject]
	private IAuthService _authService { get; set; }

	private string animationClass;
	private States currentState;

	private string _newPassword;
	private string _confirmPassword;

	protected override async ValueTask OnPageInitializedAsync()
	{
		this.currentState = States.OldPassword;
	}

	protected async Task OnOldPasswordWasSetCallbackAsync(PasscodeFrameValueSetEventArgs args)
	{
		// Only a correct current password advances the step; a wrong one leaves animationClass
		// unchanged.
		if (await _authService.CheckPasswordAsync(args.Value))
		{
			await args.Sender.ClearAsync();
			this.animationClass = "change-password-2";
		}
		else
		{
			await args.Sender.ClearAsync(showError: true);
		}

		this.StateHasChanged();
	}

	protected async Task OnNewPasswordWasSetCallbackAsync(PasscodeFrameValueSetEventArgs args)
	{
		this._newPassword = args.Value;
		await args.Sender.ClearAsync();

		this.animationClass = "change-password-3";
		this.StateHasChanged();
	}

	protected async Task OnConfirmPasswordWasSetCallbackAsync(PasscodeFrameValueSetEventArgs args)
	{
		// Ordinal string equality with the earlier entry. On a mismatch _newPassword is kept, so
		// only the confirmation has to be retyped.
		if (args.Value == this._newPassword)
		{
			this._confirmPassword = args.Value;
			await _systemService.SetPasswordAsync(args.Value);
			await args.Sender.ClearAsync();

			this.snackbarService.AddMessage(SnackMessageType.Success, "Password was updated", string.Empty);
			this.appNavigation.Back();
		}
		else
		{
			await args.Sender.ClearAsync(showError: true);
		}

		this.StateHasChanged();
	}

	private enum States
	{
		OldPassword,
		NewPassword,
		ConfirmPassword
	}
}
