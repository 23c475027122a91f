using ZenriTro.Application.Services.App;

namespace Wallet.Web.Services;

/// <summary>
/// The version of the host assembly.
/// </summary>
internal sealed class AppInfoService : IAppInfoService
{
    public string GetAppVersionString()
    {
        return typeof(AppInfoService).Assembly.GetName().Version?.ToString(3) ?? string.Empty;
    }
}
