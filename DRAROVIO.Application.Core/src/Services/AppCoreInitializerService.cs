/*
 * Awaits each injected core action in turn, so each one finishes before the next starts.
 */
using Microsoft.Extensions.Logging;
using DRAROVIO.Application.Core.StartUpActions;
namespace DRAROVIO.Application.Core.Services;

internal class AppCoreInitializerService(
    IEnumerable<IAppInitCoreAction> actions,
    ILogger<AppCoreInitializerService> logger
) : IAppCoreInitializerService
{
    private readonly IEnumerable<IAppInitCoreAction> _actions = actions;
    private readonly ILogger<AppCoreInitializerService> _logger = logger;

    public async ValueTask InitializeAsync()
    {
        try
        {
            foreach (var appHostAction in _actions)
            {
                await appHostAction.ExecuteAsync();
            }
        }
        catch (Exception e)
        {
            // The first exception stops the remaining actions. It is logged but not rethrown, so
            // the caller's await completes normally.
            _logger.LogCritical(e, e.Message);
        }
    }
}
