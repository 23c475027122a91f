using Microsoft.JSInterop;
using Wallet.UI.Core.Services;

namespace Wallet.Web.Services;

/// <summary>
/// Asks through the browser's confirm dialog, whose buttons are the browser's own OK and Cancel.
/// </summary>
internal sealed class NotificationService : INotificationService
{
    private readonly IJSRuntime _js;

    public NotificationService(IJSRuntime js)
    {
        _js = js;
    }

    public async Task<bool> Confirm(string title, string message, string okText, string cancelText)
    {
        return await _js.InvokeAsync<bool>("confirm", $"{title}\n\n{message}");
    }
}
