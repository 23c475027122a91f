/*
 * Seeds local storage for a fresh install as a startup migration. UpAsync first reads the stored
 * app info and returns without writing anything when HasInstalledOldVersion reports an existing
 * install. Otherwise it clears storage, stores English and USD as defaults, creates three wallet
 * folders and registers four XRPL WebSocket servers, with the first one made current. DownAsync
 * undoes the migration by clearing all of storage.
 */
using ZenriTro.Application.Commands.Servers;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Settings;
using ZenriTro.Application.Services.Servers;
using ZenriTro.Application.Services.Settings;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Domain.Entities;
using Microsoft.Extensions.Logging;
using DRAROVIO.Application.Core.StartUpActions;
using Wallet.Storage.Storage;

namespace ZenriTro.Application.Migrations;

internal class M_2025_08_26_0900_Init : IAppMigrationAction
{
    private readonly ILocalStorageService _storageService;
    private readonly ISystemService _systemService;
    private readonly IWalletFolderService _foldersService;
    private readonly IServersService _serversService;
    private readonly ILogger<M_2025_08_26_0900_Init> _logger;

    public M_2025_08_26_0900_Init(
        ILocalStorageService storageService,
        ISystemService systemService,
        IWalletFolderService foldersService,
        IServersService serversService,
        ILogger<M_2025_08_26_0900_Init> logger)
    {
        _storageService = storageService;
        _systemService = systemService;
        _foldersService = foldersService;
        _serversService = serversService;
        _logger = logger;
    }

    public async ValueTask DownAsync()
    {
        await _storageService.ClearAsync();
    }

    public async ValueTask UpAsync()
    {
        // When this is true, nothing is cleared or seeded, so an existing user's folders, servers
        // and settings stay as they are.
        if (await HasInstalledOldVersion())
        {
            _logger.LogInformation($"App was installed. Migration \"{nameof(M_2025_08_26_0900_Init)}\" not apply.");
            return;
        }

        // Clearing comes before any seeding so nothing stored earlier remains alongside the
        // defaults written below.
        await _storageService.ClearAsync();

        await _systemService.SetLanguageAsync("en");
        await _systemService.SetCurrencyAsync("usd");

        await InitFoldersAsync();
        await InitServersAsync();
    }


    private async ValueTask InitFoldersAsync()
    {
        await _foldersService.AddAsync("Default");
        await _foldersService.AddAsync("Primary");
        await _foldersService.AddAsync("Secondary");
    }

    private async ValueTask InitServersAsync()
    {
        var ripple1 = await _serversService.AddAsync(new AddServerCommand
        {
            Host = "wss://s1.ripple.com"
        });

        await _serversService.AddAsync(new AddServerCommand
        {
            Host = "wss://s2.ripple.com"
        });
        await _serversService.AddAsync(new AddServerCommand
        {
            Host = "wss://xrplcluster.com"
        });
        await _serversService.AddAsync(new AddServerCommand
        {
            Host = "wss://xrpl.link"
        });

        // ripple1 is the result of the first AddAsync, so its Id makes the s1 host the current
        // server.
        await _serversService.SetCurrentServerIdAsync(ripple1.Id, false);
    }

    private async Task<bool> HasInstalledOldVersion()
    {
        var appInfo = await _systemService.GetAppInfoAsync();
        // Traced: no stored info (fresh install) gives false and the migration runs; Version 1 or
        // 2 gives true and it is skipped; Version 3 or higher gives false, so it runs and clears
        // storage.
        return appInfo != null && !(appInfo.Version > 2);
    }
}
