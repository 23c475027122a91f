/*
 * Migrations run in type-name order, and startup calls only UpAsync.
 */
namespace DRAROVIO.Application.Core.StartUpActions;

public interface IAppMigrationAction
{
    ValueTask UpAsync();
    ValueTask DownAsync();
}
