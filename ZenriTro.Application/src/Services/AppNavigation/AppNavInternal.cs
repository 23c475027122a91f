/*
 * Process-wide singleton shared by the navigation listener and the navigation service. It holds a
 * single history stack, the current location and a builder for the base URI, and raises
 * OnNavigateTo, which the listener forwards to the NavigationManager. SetBaseUri must run before
 * ToAbsoluteUri, because the builder is null until then.
 */
using System;
using System.Collections.Generic;

namespace ZenriTro.Application.Services.AppNavigation;

internal class AppNavInternal
{
    public static AppNavInternal Instance { get; private set; }
    private Stack<AppNavHistoryItem> _history = new Stack<AppNavHistoryItem>();

    private AppNavInternal()
    {
    }

    static AppNavInternal()
    {
        Instance = new();
    }

    public string BaseUri { get; private set; }
    /// <summary>
    /// Null until SetBaseUri runs. The one instance is reused and mutated by each ToAbsoluteUri
    /// call.
    /// </summary>
    private UriBuilder uriBuilder;

    public string CurrentLocation { get; private set; }


    public Stack<AppNavHistoryItem> History => _history;

    public event OnNavigateToHandler OnNavigateTo;

    public void GoTo(Uri uri)
    {
        // Throws if no listener is attached, that is before AppNavListenerInternal.Initialize has
        // run.
        OnNavigateTo.Invoke(uri.AbsoluteUri);
    }

    public void GoTo(string url)
    {
        OnNavigateTo.Invoke(url);
    }

    public Uri ToAbsoluteUri(string url)
    {
        // Only the path is replaced, so the scheme, host and port come from the base URI.
        uriBuilder.Path = url;
        return uriBuilder.Uri;
    }

    public void SetCurrentPage(string url, bool withCheck)
    {
        // Leading and trailing dots and slashes are stripped, so "./wallet/" becomes "wallet". The
        // stored location and the pushed entry both use the trimmed form.
        CurrentLocation = url = url.Trim(['.', '/']);

        if (!withCheck)
        {
            _history.Push(new AppNavHistoryItem(url, null));
            return;
        }

        if (!_history.TryPeek(out var lastItem))
        {
            _history.Push(new AppNavHistoryItem(url, null));
            return;
        }

        // Traced: with "Wallet" on top, a withCheck call for "wallet" pushes nothing, while "send"
        // is pushed.
        if (!lastItem.Url.Equals(url, StringComparison.InvariantCultureIgnoreCase))
        {
            _history.Push(new AppNavHistoryItem(url, null));
        }
    }

    public void SetBaseUri(string baseUri)
    {
        BaseUri = baseUri;
        uriBuilder = new UriBuilder(baseUri);
    }

    public delegate void OnNavigateToHandler(string url);
}
