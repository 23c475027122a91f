/*
 * Runs startup in three phases: init actions, then migrations in type-name order, then completion
 * actions. Each action reports to one shared StartUpProgress. PrepareProgress adds one step per
 * action and returns that object, so a caller can attach callbacks before calling InitializeAsync.
 * A failure stops the later phases, is logged and goes to the error callback.
 */
using Microsoft.Extensions.Logging;
using DRAROVIO.Application.Core.Classes;
using DRAROVIO.Application.Core.StartUpActions;

namespace DRAROVIO.Application.Core.Services;

internal class AppInitializerService : IAppInitializerService
{
    /// <summary>
    /// The flag is static, so once one instance succeeds, every later instance in the process skips
    /// the work, even though the service is transient.
    /// </summary>
    private static bool _isInitialized;
    private readonly IEnumerable<IAppInitAction> _initActions;
    private readonly IEnumerable<IAppMigrationAction> _migrationActions;
    private readonly IEnumerable<IAppCompleteInitAction> _completeActions;
    private readonly IAppSysStorage _appSysStorage;
    private readonly ILogger<AppInitializerService> _logger;
    private readonly StartUpProgress _progress = new();

    public AppInitializerService(
        IEnumerable<IAppInitAction> initActions,
        IEnumerable<IAppMigrationAction> migrationActions,
        IEnumerable<IAppCompleteInitAction> completeActions,
        IAppSysStorage appSysStorage,
        ILogger<AppInitializerService> logger
    )
    {
        _initActions = initActions;
        // OrderBy is deferred, so the sort runs again on each enumeration. It uses the same
        // current-culture comparison as the string.Compare call below, so the order and the skip
        // test agree.
        _migrationActions = migrationActions.OrderBy(x => x.GetType().Name);
        _completeActions = completeActions;
        _appSysStorage = appSysStorage;
        _logger = logger;
    }

    /// <summary>
    /// Each call adds the counts again, so a second call would double StepCount.
    /// </summary>
    public StartUpProgress PrepareProgress()
    {
        _progress
            .AddStepCount(_initActions.Count())
            .AddStepCount(_migrationActions.Count())
            .AddStepCount(_completeActions.Count());

        return _progress;
    }

    public async ValueTask InitializeAsync()
    {
        // Here no step completes, so Progress is not advanced before the completion callback
        // fires.
        if (_isInitialized)
        {
            await _progress.OnCompleteAsync();
            return;
        }

        try
        {
            await ApplyInitActionsAsync(_progress);
            await ApplyMigrationsAsync(_progress);
            await ApplyCompleteActionsAsync(_progress);
            _isInitialized = true;
            await _progress.OnCompleteAsync();
        }
        catch (Exception e)
        {
            _logger.LogError(e, e.Message);
            await _progress.OnErrorAsync(e);
        }
    }

    private async ValueTask ApplyInitActionsAsync(StartUpProgress progress)
    {
        foreach (var action in _initActions)
        {
            _logger.LogInformation($"Initialize {action.GetType().Name}");
            _progress.SetMessage($"Initialize {action.GetType().Name}");

            await action.ExecuteAsync();
            _progress.CompleteCurrentStep();
        }
    }

    private async ValueTask ApplyMigrationsAsync(StartUpProgress progress)
    {
        // Migrations up to and including the stored name are skipped. If the stored name matches
        // no registered type (renamed or removed), those that sort after it still run.
        var lastMigration = await _appSysStorage.GetLastMigrationNameAsync();
        var skip = !string.IsNullOrEmpty(lastMigration);

        foreach (var appMigration in _migrationActions)
        {
            var migrationName = appMigration.GetType().Name;
            // Example: the stored name is M002 and the sorted migrations are M001, M002 and M003.
            // M001 and M002 compare at or below it and are skipped, and the exact match on M002
            // clears the skip flag. M003 is applied.
            if (skip && string.Compare(migrationName, lastMigration) <= 0)
            {
                _logger.LogInformation($"Skip migration {appMigration.GetType().Name}");
                _progress.SetMessage($"Skip migration {appMigration.GetType().Name}");

                if (migrationName.Equals(lastMigration))
                {
                    skip = false;
                }

                // A skipped migration completes its step, so Progress still reaches 100.
                progress.CompleteCurrentStep();
                continue;
            }

            _logger.LogInformation($"Apply migration {appMigration.GetType().Name}");
            _progress.SetMessage($"Apply migration {appMigration.GetType().Name}");

            await appMigration.UpAsync();
            // The name is stored after each successful migration. If a later migration throws, the
            // next run resumes after the last stored name.
            await _appSysStorage.SetLastMigrationNameAsync(migrationName);
            progress.CompleteCurrentStep();
        }
    }

    private async ValueTask ApplyCompleteActionsAsync(StartUpProgress progress)
    {
        foreach (var action in _completeActions)
        {
            _logger.LogInformation($"Execute {action.GetType().Name}");
            _progress.SetMessage($"Execute {action.GetType().Name}");

            await action.ExecuteAsync();
            _progress.CompleteCurrentStep();
        }
    }
}
