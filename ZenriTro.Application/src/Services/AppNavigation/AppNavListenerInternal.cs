/*
 * Bridges the AppNavInternal singleton to Blazor's NavigationManager. Initialize copies the base
 * URI and subscribes, so each AppNavInternal.GoTo becomes a NavigateTo call.
 */
using Microsoft.AspNetCore.Components;

namespace ZenriTro.Application.Services.AppNavigation;

internal class AppNavListenerInternal
{
    private readonly NavigationManager _navigation;
    private readonly AppNavInternal _appNavInternal;

    public AppNavListenerInternal(NavigationManager navigation)
    {
        _navigation = navigation;
        _appNavInternal = AppNavInternal.Instance;
    }

    public void Initialize()
    {
        _appNavInternal.SetBaseUri(_navigation.BaseUri);
        _appNavInternal.OnNavigateTo += AppNavInternal_OnNavigateTo;
    }

    private void AppNavInternal_OnNavigateTo(string url)
    {
        // forceLoad and replace are both false, so this is an in-app navigation that adds a
        // browser history entry.
        _navigation.NavigateTo(url, false, false);
    }
}
