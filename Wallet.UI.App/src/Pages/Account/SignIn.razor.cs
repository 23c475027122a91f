/*
 * Sign-in page that checks the passcode entered in a passcode frame. On success it clears the
 * frame, tells the authentication state provider the user is signed in, then opens the deep-link
 * route if a link is pending, or goes back otherwise. On failure it clears the frame with its flag
 * set to true.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.DeepLinks;
using ZenriTro.Application.Services.Settings;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Providers;
using Wallet.UI.Components;
using Wallet.UI.Components.Button;
using Wallet.UI.Components.PasscodeFrame;

namespace Wallet.UI.App.Pages.Account;

[Layout(typeof(LayoutSimple))]
[Route("/sign-in")]
public partial class SignIn : PageBase<object>
{
	[SupplyParameterFromQuery(Name = "returnUrl")] private string _returnUrl { get; set; }

	[Inject] private NavigationManager NavigationManager { get; set; }

	[Inject] private AuthenticationStateProvider authStateProvider { get; set; }

	[Inject] private DeepLinkService deepLinkService { get; set; }

	[Inject] private IAuthService _authService { get; set; }

	public SignIn()
	{
		pageFlags = PageFlags.Silent;
	}

	protected override async ValueTask OnPageInitializedAsync()
	{
	}

	protected async Task OnPasswordWasSetCallbackAsync(PasscodeFrameValueSetEventArgs args)
	{
		if (await _authService.AuthenticateAsync(args.Value))
		{
			// After clearing, the cast assumes the injected provider is the app's
			// AuthStateProvider; any other registration throws InvalidCastException.
			await args.Sender.ClearAsync(false);
			((AuthStateProvider)authStateProvider).NotifyUserAuthentication();
			if (deepLinkService.HasLink())
			{
				// No forced reload, and the current history entry is kept rather than replaced.
				NavigationManager.NavigateTo("/deeplink", false, false);
			}
			else
			{
				appNavigation.Back();
			}
		}
		else
		{
			await args.Sender.ClearAsync(true);
		}
		// Runs after both branches, so the page re-renders whether sign-in succeeded or failed.
		StateHasChanged();
	}
}
