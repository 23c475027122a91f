/*
 * Header component that takes a wallet count and, on initialization, picks an iOS-specific or
 * default spacer class from the injected device info service.
 */
using Microsoft.AspNetCore.Components;
using ZenriTro.Application.Services.DeviceInfo;

namespace Wallet.UI.App.Components.WalletRoot;

public partial class WalletHeader : ComponentBase
{
    [Inject]
    private IDeviceInfoService deviceInfoService { get; set; } = default!;
    
    private string spacerClass;

    [Parameter]
    public int WalletCount { get; set; }

    protected override async Task OnInitializedAsync()
    {
        spacerClass = deviceInfoService.IsIOS() ? "header-spacer-ios" : "header-spacer-default";
    }
}
