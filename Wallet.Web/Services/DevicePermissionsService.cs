using Microsoft.JSInterop;
using ZenriTro.Application.Services.DevicePermissions;

namespace Wallet.Web.Services;

/// <summary>
/// The camera counts as enabled where the browser offers camera capture; the browser asks the
/// user when the scanner starts.
/// </summary>
internal sealed class DevicePermissionsService : IDevicePermissionsService
{
    private readonly IJSRuntime _js;

    public DevicePermissionsService(IJSRuntime js)
    {
        _js = js;
    }

    public async Task<bool> CameraIsEnabledAsync()
    {
        return await _js.InvokeAsync<bool>("walletHost.hasCamera");
    }
}
