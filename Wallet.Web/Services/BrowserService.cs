using Microsoft.JSInterop;
using ZenriTro.Application.Services.AppNavigation;

namespace Wallet.Web.Services;

/// <summary>
/// Opens a url in a new browser tab (or the mail program for mailto: links).
/// </summary>
internal sealed class BrowserService : IBrowserService
{
    private readonly IJSRuntime _js;

    public BrowserService(IJSRuntime js)
    {
        _js = js;
    }

    public async Task OpenExternalAsync(string url)
    {
        await _js.InvokeVoidAsync("open", url, "_blank", "noopener");
    }
}
