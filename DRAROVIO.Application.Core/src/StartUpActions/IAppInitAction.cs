/*
 * Startup action run in the first phase, before any migrations are applied.
 */
namespace DRAROVIO.Application.Core.StartUpActions;

public interface IAppInitAction : IAppStartUpAction
{
    ValueTask ExecuteAsync();
}
