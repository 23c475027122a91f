/*
 * Startup action run in the final phase, after all migrations have been applied.
 */
namespace DRAROVIO.Application.Core.StartUpActions;

public interface IAppCompleteInitAction : IAppStartUpAction
{
    ValueTask ExecuteAsync();
}
