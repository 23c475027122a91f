using Microsoft.Extensions.Logging;

namespace DRAROVIO.Application.Core.Services;

internal partial class AppStartUpService
{
    /// <summary>
    /// Applies every migration, in ordinal order of their type names.
    /// </summary>
    public async ValueTask UpdateAsync()
    {
        foreach (var migration in _migrations.OrderBy(x => x.GetType().Name))
        {
            _logger.LogInformation($"Apply migration {migration.GetType().Name}");
            await migration.UpAsync();
        }
    }

    /// <summary>
    /// Applies the migrations in name order up to and including the one named by version.
    /// </summary>
    public async ValueTask UpdateToAsync(string version)
    {
        foreach (var migration in _migrations.OrderBy(x => x.GetType().Name))
        {
            var name = migration.GetType().Name;
            _logger.LogInformation($"Apply migration {name}");
            await migration.UpAsync();

            if (name.Equals(version))
            {
                break;
            }
        }
    }
}
