/*
 * Keeps one pending deep link and dispatches it to matching strategies. Invoke parses the link
 * into a URI and query collection and clears the pending value. It then hands the link to the
 * first strategy whose IsMatch accepts it. When none matches, it shows an error snackbar and
 * navigates to the root page.
 */
using System.Web;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.Snackbar;

namespace ZenriTro.Application.Services.DeepLinks;

public sealed class DeepLinkService
{
    /// <summary>
    /// Static, so a link stored through one instance is seen by every other instance.
    /// </summary>
    private static string _deepLink = string.Empty;
    private readonly IEnumerable<IDeepLinkStrategy> _strategies;
    private readonly IAppNavigationService _appNavigation;
    private readonly SnackbarService _snackbarService;

    public DeepLinkService(
        IEnumerable<IDeepLinkStrategy> strategies,
        IAppNavigationService appNavigation,
        SnackbarService snackbarService)
    {
        _strategies = strategies;
        _appNavigation = appNavigation;
        _snackbarService = snackbarService;
    }

    public void Set(string value)
    {
        _deepLink = value;
    }

    public bool HasLink()
    {
        return !string.IsNullOrWhiteSpace(_deepLink);
    }

    public string GetAndClear()
    {
        var result = _deepLink;
        _deepLink = string.Empty;
        return result;
    }

    public Task Invoke()
    {
        // An invalid or empty link makes the Uri constructor throw before the next clearing step,
        // so the pending link stays set.
        var uri = new Uri(_deepLink);
        var query = HttpUtility.ParseQueryString(uri.Query);
        // Clearing happens before dispatch, so HasLink is false afterwards whether or not a
        // strategy matched.
        _deepLink = string.Empty;

        // The first match wins, in the order the injected strategies are enumerated.
        foreach (var strategy in _strategies)
        {
            if (strategy.IsMatch(uri, query))
                return strategy.Invoke(uri, query);
        }

        _snackbarService.AddMessage(SnackMessageType.Error, "Error", "Something went wrong");
        _appNavigation.GoTo(PageUrls.ROOT);
        return Task.CompletedTask;
    }
}
