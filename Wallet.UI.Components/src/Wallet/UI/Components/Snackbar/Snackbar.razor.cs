/*
 * Shows snack messages from an injected service: on each added message it trims the shared message
 * list to the visible count, schedules timed removal and re-renders. The OnAdded subscription made
 * at initialization is undone in Dispose.
 */
using ZenriTro.Application.Services.Snackbar;
using Microsoft.AspNetCore.Components;

namespace Wallet.UI.Components.Snackbar;

public partial class Snackbar : IDisposable
{
    [Parameter]
    public int RemoveMessageDelay { get; set; } = 5000;

    [Parameter]
    public int VisibleMessageCount { get; set; } = 3;

    [Inject]
    private SnackbarService SnackbarService { get; set; }

    protected override void OnInitialized()
    {
        SnackbarService.OnAdded += SnackbarService_OnAdded;
    }

    private void SnackbarService_OnAdded(SnackMessage message)
    {
        InvokeAsync(() =>
        {
            // With the default count of 3, a list of 4 loses its oldest entry at index 0; only one
            // entry is removed per event.
            if (SnackbarService.Messages.Count > VisibleMessageCount)
            {
                SnackbarService.Messages.RemoveAt(0);
            }
            SetTimeout(message);
            StateHasChanged();
        });
    }

    private void RemoveMessage(SnackMessage message)
    {
        InvokeAsync(() =>
        {
            SnackbarService.Messages.Remove(message);
            StateHasChanged();
        });
    }

    private async ValueTask SetTimeout(SnackMessage message)
    {
        await Task.Delay(RemoveMessageDelay);
        await InvokeAsync(() =>
        {
            SnackbarService.Messages.Remove(message);
            StateHasChanged();
        });

    }

    public void Dispose()
    {
        SnackbarService.OnAdded -= SnackbarService_OnAdded;
    }
}
