/*
 * Settings page: initialization trims navigation history and loads the stored hide-balance flag
 * into the model, the checkbox handler saves the new flag and mirrors it into the model, and a
 * support action opens an external page.
 */
using ZenriTro.Application.Services.App;
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.Settings;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Wallet.UI.App.Layout;
using Wallet.UI.App.Models.Settings;

namespace Wallet.UI.App.Pages.Settings;

[Authorize]
[Layout(typeof(LayoutWithNavigation))]
[Route("/settings")]
public partial class Index : PageBase<SettingsRootModel>
{
    #region Properties

    [Inject] protected ISystemService systemService { get; set; } = default!;
    [Inject] protected IBrowserService browserService { get; set; } = default!;
    [Inject] protected IAppInfoService appInfoService { get; set; } = default!;

    #endregion

    #region Event Handlers

    protected override async ValueTask OnPageInitializedAsync()
    {
        appNavigation
            .ClearWithoutLast();


        Model = new ()
        {
            HideBalance = await systemService.GetHideBalanceFlagAsync(),
        };
    }

    protected async Task ShowBalanceChecked(ChangeEventArgs args)
    {
        // The unboxing cast requires args.Value to hold a bool; null or another type throws before
        // anything is saved.
        var value = (bool) args.Value;
        await systemService.SetShowBalanceFlagAsync(value);
        // Runs only after the save completes, so a failed save leaves the model unchanged.
        Model.HideBalance = value;
    }

    private Task GoToSupportAsync()
        => browserService.OpenExternalAsync("https://t.me/example_wallet_support");

    #endregion
}
