/*
 * Loads the biometric-authentication and erase-data flags from the system service into the page
 * model. Each toggle change is written back to the service and then mirrored in the model. Erasing
 * all data needs two successive confirmations: both dialogs are always shown, and EraseDataAsync
 * runs only if both were accepted.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.Threading.Tasks;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Models.Settings;
using Wallet.UI.Core.Services;
using ZenriTro.Application.Services.Settings;

namespace Wallet.UI.App.Pages.Settings.Security;

[Authorize]
[Layout(typeof(LayoutWithFixedFooter))]
[Route("/settings/security")]
public partial class Index : PageBase<SettingsSecurityModel>
{
	[Inject]
	protected ISystemService _systemService { get; set; }

	[Inject]
	private INotificationService _notificationService { get; set; }

	protected bool Checked { get; set; }

	protected override async ValueTask OnPageInitializedAsync()
	{
		this.Model = new()
		{
			BiometricAuthentication = await _systemService.GetBiometricAuthenticationAsync(),
			EraseData = await _systemService.GetEraseDataAsync()
		};
	}

	protected async Task BiometricAuthenticationChecked(ChangeEventArgs args)
	{
		// The cast requires the toggle to supply a boolean. The model is updated only after the
		// service call completes, so a failing save leaves it at the old value.
		var val = (bool)args.Value;
		await this._systemService.SetBiometricAuthenticationAsync(val);
		this.Model.BiometricAuthentication = val;
	}

	protected async Task EraseDataChecked(ChangeEventArgs args)
	{
		var val = (bool)args.Value;
		await this._systemService.SetEraseDataAsync(val);
		this.Model.EraseData = val;
	}

	protected async Task OnEraseDataClickAsync()
	{
		var confirmed = await _notificationService.Confirm("Erase all data", "Are you sure you want to erase all data?", "Yes, I'm sure", "Cancel");
		var confirmed2 = await _notificationService.Confirm("Attention", "After erasing, application will closed", "Ok", "Cancel");
		if (confirmed && confirmed2)
		{
			await this._systemService.EraseDataAsync();
		}
	}
}
