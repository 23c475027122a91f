/*
 * Contract for running the core startup actions, independent of the staged phases.
 */
namespace DRAROVIO.Application.Core.Services;

public interface IAppCoreInitializerService
{
    ValueTask InitializeAsync();
}
