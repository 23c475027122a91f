/*
 * Migration contract with forward and reverse steps, injected into AppStartUpService.
 */
namespace DRAROVIO.Application.Core.Services;

public interface IAppMigrationService
{
    ValueTask UpAsync();
    ValueTask DownAsync();
}
