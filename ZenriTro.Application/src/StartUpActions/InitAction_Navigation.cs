/*
 * Start-up step that calls Initialize on the internal navigation listener. The work runs
 * synchronously, so it returns a ValueTask that is already completed.
 */
using ZenriTro.Application.Services.AppNavigation;
using Microsoft.Extensions.Logging;
using DRAROVIO.Application.Core.StartUpActions;

namespace ZenriTro.Application.StartUpActions;

internal sealed class InitAction_Navigation(AppNavListenerInternal appNavListenerInternal, ILogger<InitAction_Navigation> logger) : IAppInitAction
{
    private readonly AppNavListenerInternal _appNavListenerInternal = appNavListenerInternal;
    private readonly ILogger<InitAction_Navigation> _logger = logger;

    public ValueTask ExecuteAsync()
    {
        _appNavListenerInternal.Initialize();

        return ValueTask.CompletedTask;
    }
}
