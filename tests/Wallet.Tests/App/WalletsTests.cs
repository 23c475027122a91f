/*
 * Tests of the wallet and server services, each resolved from a fresh AppHost. They add folders,
 * wallets and servers, choose the current one and check the wallet tree. Stored keys must come
 * back as the right ledger call. Where a test builds a second AppHost over the same
 * MemoryJSRuntime, that host acts as a new start and must read back what the first one stored,
 * including keys after a passcode change.
 */
using ZenriTro.Application.Commands.Servers;
using ZenriTro.Application.Commands.Wallets;
using ZenriTro.Application.Services.Servers;
using ZenriTro.Application.Services.Settings;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Domain.Enums;

namespace Wallet.Tests.App;

// The passcode opens the wallets' key, which is static like the sign-in state: no parallel run with SettingsTests.
[Collection("Passcode")]
public class WalletsTests
{
    /// <summary>
    /// A second classic address, different from Ledger.Address, so that two wallets can be told
    /// apart by address.
    /// </summary>
    private const string Other = "rPT1Sjq2YGrBMTttX4GZHjKu9dyfzbpAYe";

    [Fact]
    public async Task WalletsGoIntoFoldersAndTheTreeMarksTheCurrentOne()
    {
        await using var app = new AppHost();
        // A passcode is set before a wallet with a key value is added; the next test adds only
        // keyless wallets and sets none.
        await app.Get<ISystemService>().SetPasswordAsync("1234");
        var folders = app.Get<IWalletFolderService>();
        var wallets = app.Get<IWalletsService>();
        var a = await folders.AddAsync("A");
        var b = await folders.AddAsync("B");
        await folders.AddAsync("Empty");
        // A whitespace-only folder name is refused with ArgumentNullException in particular.
        await Assert.ThrowsAsync<ArgumentNullException>(() => folders.AddAsync(" "));

        var first = await wallets.AddAsync(new AddWalletCommand { FolderId = a.Id, ClassicAddress = Ledger.Address, KeyType = AccountKeyType.Secret, KeyValue = "sEdSeed", Description = "Main" });
        var second = await wallets.AddAsync(new AddWalletCommand { FolderId = b.Id, ClassicAddress = Other, Description = "Watch" });
        // Ids count from 1 in the order wallets are added, whatever their folder.
        Assert.Equal((1, 2), (first.Id, second.Id));
        // Adding an address that is already stored fails; ThrowsAsync<Exception> passes only for
        // that exact type, not a subclass.
        await Assert.ThrowsAsync<Exception>(() => wallets.AddAsync(new AddWalletCommand { ClassicAddress = Other }));

        // With none chosen the first wallet becomes current.
        Assert.Equal(1, await wallets.GetCurrentWalletIdAsync());
        await wallets.SetCurrentWalletIdAsync(2);
        Assert.Equal(Other, await wallets.GetCurrentWalletClassicAddress());

        // Folders come back in the order they were added, and includeEmptyFolders keeps "Empty"
        // although it holds no wallet.
        var tree = await wallets.GetTreeAsync(includeEmptyFolders: true);
        Assert.Equal(["A", "B", "Empty"], tree.Select(x => x.Name));
        // Only B is marked, because wallet 2, made current above, lives in it.
        Assert.Equal([false, true, false], tree.Select(x => x.ContainActiveWallet));
        var watch = Assert.Single(tree[1].Wallets);
        // The watch wallet was added with no key type, so it is read-only; the first wallet has a
        // Secret key and is not.
        Assert.True(watch.IsActive && watch.IsReadOnly);
        Assert.False(tree[0].Wallets[0].IsReadOnly);
        // A colour is filled in even though the command gave none.
        Assert.NotEmpty(watch.Color);
        Assert.Equal(["A", "B"], (await wallets.GetTreeAsync(includeEmptyFolders: false)).Select(x => x.Name));
    }

    [Fact]
    public async Task DeletingTheCurrentWalletLetsTheFirstOneTakeOver()
    {
        await using var app = new AppHost();
        var wallets = app.Get<IWalletsService>();
        // Wallets added without a FolderId; only addresses are given.
        await wallets.AddAsync(new AddWalletCommand { ClassicAddress = Ledger.Address });
        await wallets.AddAsync(new AddWalletCommand { ClassicAddress = Other });
        await wallets.SetCurrentWalletIdAsync(2);
        Assert.Equal(Other, (await wallets.GetCurrentWalletAsync()).Address);

        // Removing the current wallet (id 2) leaves id 1, the first remaining, as current.
        await wallets.DeleteAsync(2);

        Assert.Equal(1, await wallets.GetCurrentWalletIdAsync());
        Assert.Equal(1, await wallets.CountAsync());
        Assert.Equal(Ledger.Address, (await wallets.GetCurrentWalletAsync()).Address);
    }

    [Fact]
    public async Task EachKeyTypeThePagesStoreIsRebuiltWithItsOwnCall()
    {
        // Keeps the local-storage data in memory, so a second AppHost built over it sees what this
        // one stored.
        var js = new Support.MemoryJSRuntime();
        await using var app = new AppHost(js);
        await app.Get<ISystemService>().SetPasswordAsync("1234");
        Assert.True(await app.Get<IAuthService>().AuthenticateAsync("1234"));
        var wallets = app.Get<IWalletsService>();
        // Each row holds a key type, the key text and the call the recording ledger must log when
        // that wallet is rebuilt. Family and Secret both go to WalletFromSeed, and Mnemonic goes
        // to WalletFromMnemonic with the derivation path. All three carry the algorithm.
        var stored = new (AccountKeyType Type, string Key, string Call)[]
        {
            (AccountKeyType.Family, "sFamily", "WalletFromSeed(sFamily,ecdsa-secp256k1)"),
            (AccountKeyType.Secret, "sEdSecret", "WalletFromSeed(sEdSecret,ecdsa-secp256k1)"),
            (AccountKeyType.Mnemonic, "word word", "WalletFromMnemonic(word word,m/44'/144'/0'/0/0,ecdsa-secp256k1)"),
        };
        for (var i = 0; i < stored.Length; i++)
        {
            // Gives each row its own address ("r0", "r1", "r2") so every lookup finds its own
            // wallet.
            var address = "r" + i;
            await wallets.AddAsync(new AddWalletCommand
            {
                ClassicAddress = address, KeyType = stored[i].Type, KeyValue = stored[i].Key,
                Algorithm = "ecdsa-secp256k1", DerivationPath = "m/44'/144'/0'/0/0",
            });
            await wallets.GetWalletByClassicAddress(address);
            // Calls[^1] is the most recent call, the one made by the lookup just above.
            Assert.Equal(stored[i].Call, app.Ledger.Calls[^1]);
        }

        await wallets.AddAsync(new AddWalletCommand { ClassicAddress = "rReadOnly" });
        // A wallet stored without any key cannot be rebuilt and throws
        // ArgumentOutOfRangeException.
        await Assert.ThrowsAsync<ArgumentOutOfRangeException>(() => wallets.GetWalletByClassicAddress("rReadOnly"));

        // The key text is stored encrypted; after a passcode change and a new start the new passcode
        // opens it again.
        Assert.DoesNotContain("sEdSecret", js.Local["repo_Wallet"]);
        await app.Get<ISystemService>().SetPasswordAsync("5678");
        // Same storage, new host: a new start that must open the key with the changed passcode.
        await using var restarted = new AppHost(js);
        Assert.True(await restarted.Get<IAuthService>().AuthenticateAsync("5678"));
        // "r1" is the Secret row, so its expected call is stored[1].Call.
        await restarted.Get<IWalletsService>().GetWalletByClassicAddress("r1");
        Assert.Equal(stored[1].Call, restarted.Ledger.Calls[^1]);
    }

    [Fact]
    public async Task ServersAreAddedEditedKeptAndOneIsCurrent()
    {
        var js = new Support.MemoryJSRuntime();
        // The first host is scoped to this block so it is disposed before the restart reads the
        // storage.
        await using (var app = new AppHost(js))
        {
            var servers = app.Get<IServersService>();
            var first = await servers.AddAsync(new AddServerCommand { Host = "ws://127.0.0.1:6006" });
            var second = await servers.AddAsync(new AddServerCommand { Host = "ws://127.0.0.1:6007" });
            Assert.Equal((1, 2), (first.Id, second.Id));
            // No server is current until one is chosen.
            Assert.Null(await servers.GetCurrentServerAsync());

            await servers.UpdateAsync(2, "ws://127.0.0.1:6008");
            // With reconnect set, the ledger logs a reconnect to the host as edited by
            // UpdateAsync, not the one first added.
            await servers.SetCurrentServerIdAsync(2, reconnect: true);
            Assert.Equal("ReconnectAsync(ws://127.0.0.1:6008)", app.Ledger.Calls[^1]);
        }

        // A new start reads what was stored.
        await using var restarted = new AppHost(js);
        var all = await restarted.Get<IServersService>().GetAllAsync();
        // After the restart the order, the edited host and the active flag are all kept.
        Assert.Equal(["ws://127.0.0.1:6006", "ws://127.0.0.1:6008"], all.Select(x => x.Host));
        Assert.Equal([false, true], all.Select(x => x.IsActive));
        Assert.Equal(2, (await restarted.Get<IServersService>().GetCurrentServerAsync()).Id);
    }
}
