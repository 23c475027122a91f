/*
 * Tests of the start-up initializer's migrations. They run in type-name order after the one stored
 * in the journal, and the journal ends at the last migration that succeeded. A failing migration
 * reaches the error callback and the log. Build resets the initializer's static completed flag
 * first, because otherwise a second case would skip start-up.
 */
using System.Reflection;
using AlvaRia.Logging.IoC;
using AlvaRia.Logging.Services;
using DRAROVIO.Application.Core.IoC;
using DRAROVIO.Application.Core.Services;
using DRAROVIO.Application.Core.StartUpActions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Wallet.Tests.Core;

public class AppInitializerServiceTests
{
    /// <summary>
    /// Fake store for the last migration name; Applied records the migrations that ran, in order.
    /// </summary>
    public class Journal : IAppSysStorage
    {
        public string? Last;
        public List<string> Applied = new();
        public Task<string?> GetLastMigrationNameAsync() => Task.FromResult(Last);
        public Task SetLastMigrationNameAsync(string name) { Last = name; return Task.CompletedTask; }
    }

    /// <summary>
    /// Records its own runtime type name, so M_1 and M_3, which derive from it, record their own
    /// names.
    /// </summary>
    public class M_2 (Journal j) : IAppMigrationAction
    {
        public ValueTask UpAsync() { j.Applied.Add(GetType().Name); return ValueTask.CompletedTask; }
        public ValueTask DownAsync() => ValueTask.CompletedTask;
    }
    public class M_1(Journal j) : M_2(j);
    public class M_3(Journal j) : M_2(j);
    /// <summary>
    /// Fails with a message holding braces, to check that the log keeps them as text.
    /// </summary>
    public class M_4_Fails : IAppMigrationAction
    {
        public ValueTask UpAsync() => throw new InvalidOperationException("no {store}");
        public ValueTask DownAsync() => ValueTask.CompletedTask;
    }

    private static (IAppInitializerService, Journal, ServiceProvider) Build(Action<IServiceCollection> more)
    {
        // The completed flag is static; each case starts from a fresh start-up.
        typeof(IAppInitializerService).Assembly.GetType("DRAROVIO.Application.Core.Services.AppInitializerService")!
            .GetField("_isInitialized", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, false);

        var journal = new Journal();
        var services = new ServiceCollection().AddSingleton(journal).AddSingleton<IAppSysStorage>(journal).AddAppInitializer();
        // Registered as M_3, M_1, M_2 so that the run order cannot come from registration order.
        services.RegisterMigrationAction<M_3>().RegisterMigrationAction<M_1>().RegisterMigrationAction<M_2>();
        more(services);
        var provider = services.BuildServiceProvider();
        return (provider.GetRequiredService<IAppInitializerService>(), journal, provider);
    }

    [Theory]
    [InlineData(null, "M_1,M_2,M_3")]
    [InlineData("M_1", "M_2,M_3")]
    [InlineData("M_3", "")]
    [InlineData("M_2_Removed", "M_3")]
    public async Task Migrations_run_in_type_name_order_after_the_stored_one(string? stored, string expected)
    {
        var (initializer, journal, _) = Build(s => s.AddLogging());
        journal.Last = stored;
        var completed = false;
        initializer.PrepareProgress().SetCompleteCallback(() => { completed = true; return ValueTask.CompletedTask; });

        await initializer.InitializeAsync();

        Assert.True(completed);
        Assert.Equal(expected, string.Join(",", journal.Applied));
        Assert.Equal("M_3", journal.Last);
    }

    [Fact]
    public async Task Start_up_error_reaches_the_log_with_its_exception()
    {
        var (initializer, journal, provider) = Build(s => s
            .AddLogging(b => b.AddAppLogger(c => c.MinimalLogLevel = LogLevel.Warning))
            .RegisterMigrationAction<M_4_Fails>());
        var log = provider.GetRequiredService<ILogService>();
        // Clears entries logged earlier in the process so that only this start-up's entries are
        // checked.
        log.Clear();
        Exception? shown = null;
        initializer.PrepareProgress().SetErrorCallback(e => { shown = e; return ValueTask.CompletedTask; });

        await initializer.InitializeAsync();

        // The configured level keeps the information lines out; the error keeps its exception.
        var entry = Assert.Single(log.GetAll(), x => x.Location.EndsWith(".AppInitializerService"));
        Assert.Equal(LogLevel.Error, entry.LogLevel);
        Assert.Same(shown, entry.Exception);
        Assert.Equal("no {store}", entry.Message);
        // M_4_Fails sorts after M_3 and throws, so the journal stays at M_3.
        Assert.Equal("M_3", journal.Last);
    }
}
