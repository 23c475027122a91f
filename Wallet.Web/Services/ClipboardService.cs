/*
 * Writes and reads text through the browser's navigator.clipboard by JS interop, and on request
 * shows a success snackbar after copying.
 */
using Microsoft.JSInterop;
using Wallet.UI.Core.Services;
using ZenriTro.Application.Services.Snackbar;

namespace Wallet.Web.Services;

/// <summary>
/// The browser's clipboard (navigator.clipboard).
/// </summary>
internal sealed class ClipboardService : IClipboardService
{
    private readonly IJSRuntime _js;
    private readonly SnackbarService _snackbarService;

    public ClipboardService(IJSRuntime js, SnackbarService snackbarService)
    {
        _js = js;
        _snackbarService = snackbarService;
    }

    public Task CopyToAsync(string text)
    {
        // The single-argument form never notifies.
        return CopyToAsync(text, false);
    }

    public async Task CopyToAsync(string text, bool notify)
    {
        await _js.InvokeVoidAsync("navigator.clipboard.writeText", text ?? string.Empty);

        // The snackbar comes only after the writeText promise completes, so a failed write throws
        // before any message is shown.
        if (notify)
        {
            _snackbarService.AddMessage(SnackMessageType.Success, "Copied", string.Empty);
        }
    }

    public async Task<string> PasteFromAsync()
    {
        return await _js.InvokeAsync<string>("navigator.clipboard.readText");
    }
}
