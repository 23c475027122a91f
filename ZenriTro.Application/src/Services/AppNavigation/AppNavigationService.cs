/*
 * Builds page navigation on the history stack shared through AppNavInternal. GoTo pushes the
 * trimmed URL with an optional context, but navigates only when the user is authenticated. Back
 * drops the current entry and walks down past entries flagged HistoryIgnore. The first remaining
 * entry is navigated to; with none left, it goes to the empty URL. GetContext returns the context
 * of the top entry.
 */
using System.Collections.Generic;
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.Settings;
using Microsoft.Extensions.DependencyInjection;

namespace ZenriTro.Application.Services.AppNavigation;

internal sealed class AppNavigationService : IAppNavigationService
{
    private readonly AppNavInternal _appNavInternal;
    private readonly IAuthService _authService;
    private Stack<AppNavHistoryItem> _history;

    public AppNavigationService(IAuthService authService)
    {
        _appNavInternal = AppNavInternal.Instance;
        _authService = authService;
        // This is the singleton's own stack, not a copy, so pushes made by AddPageToHistory
        // through SetCurrentPage show up here.
        _history = _appNavInternal.History;
    }

    public void Back()
    {
        if (_history.TryPop(out var lastItem))
        {
            // Traced: with home, confirm (HistoryIgnore) and send on the stack, send is popped,
            // then confirm, and navigation goes to home. Home stays on top as the current page.
            while (_history.TryPeek(out lastItem))
            {
                if (lastItem.Flags.HasFlag(PageFlags.HistoryIgnore))
                {
                    _history.Pop();
                    continue;
                }

                _appNavInternal.GoTo(lastItem.Url);
                return;
            }
        }

        // Reached when the history was empty or held only HistoryIgnore entries under the current
        // one. The empty URL resolves to the base of the app.
        _appNavInternal.GoTo(string.Empty);
    }

    public object GetContext()
    {
        // Requires a non-empty history, because Stack.Peek throws InvalidOperationException on an
        // empty stack.
        return _history.Peek()?.Item;
    }

    public bool LastPageIs(string url)
    {
        url = url.Trim(['.', '/']);

        // This is a case-insensitive prefix match. Traced: with "wallet/send" on top, "/wallet"
        // trims to "wallet" and returns true.
        if (_history.TryPeek(out var lastItem))
            return lastItem.Url.StartsWith(url, StringComparison.CurrentCultureIgnoreCase);

        return string.Compare(string.Empty, url, true) > 0;
    }

    public void GoTo(string url)
    {
        url = url.Trim(['.', '/']);
        _history.Push(new AppNavHistoryItem(url, null));

        // The entry is pushed even when the user is not authenticated, so history and context are
        // kept but no navigation happens.
        if (_authService.IsAuthenticated())
        {
            _appNavInternal.GoTo(url);
        }
    }

    public void GoTo(string url, object context)
    {
        url = url.Trim(['.', '/']);
        _history.Push(new AppNavHistoryItem(url, context));

        if (_authService.IsAuthenticated())
        {
            _appNavInternal.GoTo(url);
        }
    }

    public void RemoveCurrentPageFromHistory()
    {
        _history.Pop();
    }

    public void AddPageToHistory(string url, bool withCheck)
    {
        _appNavInternal.SetCurrentPage(url, withCheck);
    }

    public void Clear()
    {
        _history.Clear();
    }

    public void ClearWithoutLast()
    {
        // Keeps only the top entry. Like Pop, this throws on an empty history.
        var currUri = _history.Pop();
        _history.Clear();
        _history.Push(currUri);
    }

    public bool CurrentPageIs(string url)
    {
        return _appNavInternal.CurrentLocation == _appNavInternal.ToAbsoluteUri(url).ToString();
    }

    public void SetFlagsForCurrentPage(PageFlags flags)
    {
        // Flags go on the top entry. HistoryIgnore set here makes a later Back skip this page.
        _history.Peek().Flags = flags;
    }
}
