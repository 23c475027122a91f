/*
 * Renders one snack message from its type, header and text parameters.
 */
using ZenriTro.Application.Services.Snackbar;
using Microsoft.AspNetCore.Components;

namespace Wallet.UI.Components.Snackbar;
public partial class SnackbarItem
{
    [Parameter]
    public SnackMessageType Type { get; set; }

    [Parameter]
    public RenderFragment Text { get; set; }

    [Parameter]
    public RenderFragment HeaderText { get; set; }

    [Parameter]
    public Action OnCloseButtonClick { get; set; }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
    }

    private async Task Close()
    {
        // Close waits 4000 ms before invoking the callback, so the parent's removal happens four
        // seconds after the call.
        await Task.Delay(4000);
        OnCloseButtonClick.Invoke();
    }
}
