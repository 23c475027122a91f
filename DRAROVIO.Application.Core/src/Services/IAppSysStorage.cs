/*
 * Persists the last applied migration name, which decides which migrations are skipped.
 */
namespace DRAROVIO.Application.Core.Services;

public interface IAppSysStorage
{
    Task<string?> GetLastMigrationNameAsync();
    Task SetLastMigrationNameAsync(string lastMigrationName);
}
