/*
 * Exercises the storage services and domain repositories as the app registers them, over the
 * in-memory JS runtime held in _js. Every container built by Fresh shares that runtime, so a
 * repository from a new container sees only what an earlier one wrote through to localStorage.
 * That lets the tests tell saved writes from changes kept in memory. The tests cover key lookup,
 * id order, predicates and grouping, the storage key layout, and a session store that keeps live
 * objects.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Wallet.Storage.Storage;
using Wallet.Storage.Web.IoC;
using Wallet.Tests.Support;
using ZenriTro.Application.Repository;
using ZenriTro.Domain.Entities;
using ZenriTro.Domain.IoC;
using ZenriTro.Domain.Repositories;

namespace Wallet.Tests.Storage;

public class RepositoryTests
{
    private readonly MemoryJSRuntime _js = new();

    // Each call gives a new container, so its repositories start from what localStorage holds.
    private T Fresh<T>() where T : notnull =>
        new ServiceCollection().AddSingleton<IJSRuntime>(_js).AddStorageServices().AddDomainRepositories()
            .BuildServiceProvider().CreateScope().ServiceProvider.GetRequiredService<T>();

    [Fact]
    public void Contains_finds_a_key_stored_before_the_service_loaded_its_keys()
    {
        // The key is written straight into the fake store before any service exists, so Contains
        // must see keys that were already present when the service was created.
        _js.Local["__migration_ver"] = "M_1";
        var storage = Fresh<ILocalStorageService>();

        Assert.True(storage.Contains("__migration_ver"));
        Assert.False(storage.Contains("other"));
    }

    [Fact]
    public async Task Ids_follow_in_order_and_writes_reach_a_second_repository()
    {
        var servers = Fresh<IServerRepository>();
        var added = new[] { "ws://127.0.0.1:6006", "ws://127.0.0.1:6007", "ws://127.0.0.1:6008" }.Select(h => new Server { Host = h }).ToList();
        foreach (var server in added)
            await servers.AddAsync(server, true);

        // Ids are given as 1, 2, 3 in add order and are written back onto the entities that were
        // passed in.
        Assert.Equal([1, 2, 3], added.Select(x => x.Id));
        var second = await servers.FindByIdAsync(2);
        second!.Host = "ws://127.0.0.1:7000";
        await servers.UpdateAsync(second, true);
        await servers.RemoveAsync(added[0], true);

        var other = Fresh<IServerRepository>();
        // A new container reads only localStorage, so the changed host and the missing id 1 show
        // that the saved update and remove were written through.
        Assert.Equal(["2 ws://127.0.0.1:7000", "3 ws://127.0.0.1:6008"], (await other.GetAllAsync()).Select(x => $"{x.Id} {x.Host}"));
        var next = new Server { Host = "ws://127.0.0.1:6009" };
        await other.AddAsync(next);
        // Ids 2 and 3 remain, and the next add gets 4 rather than reusing the freed 1.
        Assert.Equal(4, next.Id);

        // Without saveChanges the change stays in this repository until its next saved write.
        next.Host = "ws://127.0.0.1:1";
        await other.UpdateAsync(next, false);
        // The new repository still reads the old host. After RefreshAsync, other reads it as well,
        // so refresh reloads from storage and drops the unsaved change.
        Assert.Equal("ws://127.0.0.1:6009", (await Fresh<IServerRepository>().FindByIdAsync(4))!.Host);
        await other.RefreshAsync();
        Assert.Equal("ws://127.0.0.1:6009", (await other.FindByIdAsync(4))!.Host);
    }

    [Fact]
    public async Task Predicates_and_grouping_read_the_stored_entities()
    {
        var folders = Fresh<IWalletFolderRepository>();
        var wallets = Fresh<IWalletRepository>();
        // An empty store answers FirstOrDefaultAsync with null rather than throwing.
        Assert.Null(await wallets.FirstOrDefaultAsync());
        await folders.AddAsync(new WalletFolder { Name = "Default" });
        await folders.AddAsync(new WalletFolder { Name = "Primary" });
        foreach (var (folder, address) in new[] { (1, "rA"), (2, "rB"), (1, "rC") })
            await wallets.AddAsync(new ZenriTro.Domain.Entities.Wallet { FolderId = folder, ClassicAddress = address });

        // Without a predicate the first added wallet comes back. Ids follow add order, so rC gets
        // 3.
        Assert.Equal("rA", (await wallets.FirstOrDefaultAsync())!.ClassicAddress);
        Assert.Equal(3, (await wallets.FirstOrDefaultAsync(x => x.ClassicAddress == "rC"))!.Id);
        Assert.Null(await wallets.FirstOrDefaultAsync(x => x.ClassicAddress == "rZ"));
        Assert.Equal(3, await wallets.CountAsync());
        // Grouping from a new container reads the stored wallets back, and each group keeps add
        // order: folder 1 holds rA then rC.
        var groups = (await Fresh<IWalletRepository>().GroupByAsync(x => x.FolderId)).ToDictionary(g => g.Key, g => string.Join(",", g.Select(x => x.ClassicAddress)));
        Assert.Equal(new Dictionary<int, string> { [1] = "rA,rC", [2] = "rB" }, groups);
        Assert.Equal("Primary", (await Fresh<IWalletFolderRepository>().ToDictionaryAsync(x => x.Id))[2].Name);
        // Each entity type lives under one localStorage key, repo_ followed by the type name, in
        // the order the types were first written.
        Assert.Equal(["repo_WalletFolder", "repo_Wallet"], _js.Local.Keys);
    }

    [Fact]
    public async Task Session_storage_hands_back_the_object_that_was_set()
    {
        // This provider has no domain repositories and is reused for both scopes below.
        var provider = new ServiceCollection().AddSingleton<IJSRuntime>(_js).AddStorageServices().BuildServiceProvider();
        var session = provider.CreateScope().ServiceProvider.GetRequiredService<ISessionStorageService>();
        var details = new { Tx = (object)new List<string> { "x" } };

        await session.SetAsync("TransactionDetails", details);
        await session.SetAsync("CallbackUrl", "http://127.0.0.1:5000/wallets");

        // Another scope (another page) gets the same store and the same instance back.
        var later = provider.CreateScope().ServiceProvider.GetRequiredService<ISessionStorageService>();
        // Assert.Same shows that the session store keeps the object itself, not a serialized copy,
        // and shares it across scopes of one provider.
        Assert.Same(details, await later.GetAsync<object>("TransactionDetails"));
        Assert.Equal("http://127.0.0.1:5000/wallets", await session.GetAsync("CallbackUrl"));
    }
}
