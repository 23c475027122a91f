using ZenriTro.Application.Services.DeviceInfo;

namespace Wallet.Web.Services;

/// <summary>
/// The app runs in a browser, not on a phone.
/// </summary>
internal sealed class DeviceInfoService : IDeviceInfoService
{
    public bool IsAndroid() => false;

    public bool IsIOS() => false;

    public bool IsPhone() => false;

    public string GetName() => "Browser";
}
