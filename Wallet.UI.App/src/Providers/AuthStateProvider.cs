/*
 * Supplies the app's authentication state and pushes changes to it. The state is a fixed anonymous
 * one by default, an authenticated one on login, and the anonymous one again on logout or when the
 * app resumes past its auto-lock time.
 */
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using ZenriTro.Application.Services.Settings;

namespace Wallet.UI.App.Providers;

public class AuthStateProvider : AuthenticationStateProvider
{
    private readonly AuthenticationState _anonymous;
    private static string _scheme = "custom-scheme";
    private readonly IAuthService _authService;

    public AuthStateProvider(IAuthService authService)
    {
        _anonymous = new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()));
        _authService = authService;
    }

    public async override Task<AuthenticationState> GetAuthenticationStateAsync()
    {
        return _anonymous;
    }

    public void NotifyUserAuthentication()
    {
        // Giving the identity an authentication type makes it count as authenticated, even though
        // it carries no claims.
        NotifyAuthenticationStateChanged(Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(new List<Claim>(), _scheme)))));
    }

    public void NotifyUserLogout()
    {
        _authService.Logout();
        NotifyAuthenticationStateChanged(Task.FromResult(_anonymous));
    }

    public void OnAppResume()
    {
        DateTime nowDate = DateTime.Now;
        DateTime autoLockDate = _authService.GetAutoLockDate();
        // For example, with a lock date of 10:05, resuming at 10:07 logs the user out, while
        // resuming at 10:04 keeps the session.
        if (nowDate >= autoLockDate)
        {
            NotifyUserLogout();
        }
    }

    public void OnAppSleep()
    {
        _authService.SetAutoLockDateAsync();
    }
}
