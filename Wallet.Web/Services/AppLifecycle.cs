using Microsoft.JSInterop;
using Wallet.UI.App.Providers;

namespace Wallet.Web.Services;

/// <summary>
/// The page turning hidden and visible again is the app going to sleep and resuming: the auto-lock
/// date is stored on sleep, and the user is signed out on a resume at or after it.
/// </summary>
public static class AppLifecycle
{
    internal static AuthStateProvider? AuthState { get; set; }

    [JSInvokable]
    public static void OnVisibilityChanged(bool hidden)
    {
        if (hidden)
        {
            AuthState?.OnAppSleep();
        }
        else
        {
            AuthState?.OnAppResume();
        }
    }
}
