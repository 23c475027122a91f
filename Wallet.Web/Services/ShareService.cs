using Microsoft.JSInterop;
using Wallet.UI.Core.Services;

namespace Wallet.Web.Services;

/// <summary>
/// Uses the browser's share sheet where there is one; elsewhere the text is copied.
/// </summary>
internal sealed class ShareService : IShareService
{
    private readonly IJSRuntime _js;
    private readonly IClipboardService _clipboard;

    public ShareService(IJSRuntime js, IClipboardService clipboard)
    {
        _js = js;
        _clipboard = clipboard;
    }

    public async Task ShareTextAsync(string title, string text)
    {
        if (!await _js.InvokeAsync<bool>("walletHost.share", title, text))
        {
            await _clipboard.CopyToAsync(text, true);
        }
    }
}
