/*
 * Core start-up action that does no work and completes immediately.
 */
using DRAROVIO.Application.Core.StartUpActions;

namespace ZenriTro.Application.StartUpActions;

internal sealed class InitCoreAction : IAppInitCoreAction
{
    public ValueTask ExecuteAsync()
    {
        return ValueTask.CompletedTask;
    }
}
