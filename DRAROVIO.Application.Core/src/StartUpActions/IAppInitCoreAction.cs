/*
 * Core action run by AppCoreInitializerService. It is not an IAppStartUpAction.
 */
namespace DRAROVIO.Application.Core.StartUpActions;

public interface IAppInitCoreAction
{
    ValueTask ExecuteAsync();
}
