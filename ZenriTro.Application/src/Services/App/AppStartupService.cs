/*
 * Sets up local storage on start-up and attaches the navigation listener; the class is marked
 * obsolete in favour of AppInitializer. InitializeCoreAsync uses the stored app info to choose a
 * path. No info means first start: it clears storage, seeds language, currency, folders and
 * servers, and then writes AppInfo with Version 1. A later start with Version 1 gives auto-lock a
 * default and moves the version to 2. InitializeAsync only wires AppNavInternal to the Blazor
 * NavigationManager.
 */
using ZenriTro.Application.Commands.Servers;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Settings;
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.Servers;
using ZenriTro.Application.Services.Settings;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Services.WalletConnect;
using ZenriTro.Application.Services.Xrpl;
using ZenriTro.Domain.Entities;
using Wallet.Storage.Storage;

namespace ZenriTro.Application.Services.App;

[Obsolete("See AppInitializer")]
internal class AppStartupService : IAppStartupService
{
    /// <summary>
    /// Serves both as the third seeded server and as the fallback host when no current server is
    /// stored, so the fallback is always one of the seeded hosts.
    /// </summary>
    private const string _defaultServer = "wss://xrplcluster.com";
    private readonly ILocalStorageService _storageService;
    private readonly ISystemService _systemService;
    private readonly IWalletFolderService _walletFolderService;
    private readonly IWalletsService _walletService;
    private readonly IServersService _serversService;
    private readonly AppNavListenerInternal _appNavListenerInternal;
    private readonly IXrplClientService _xrplClientService;
    private readonly IWalletConnectService _walletConnect;

    public AppStartupService
    (
        ILocalStorageService storage,
        ISystemService system,
        IWalletFolderService walletFolder,
        IWalletsService walletService,
        IServersService serversService,
        AppNavListenerInternal appNavListenerInternal,
        IXrplClientService xrplClientService,
        IWalletConnectService walletConnect)
    {
        _storageService = storage;
        _systemService = system;
        _walletFolderService = walletFolder;
        _walletService = walletService;
        _serversService = serversService;
        _appNavListenerInternal = appNavListenerInternal;
        _xrplClientService = xrplClientService;
        _walletConnect = walletConnect;
    }

    public async Task InitializeCoreAsync()
    {
        var appInfo = await _systemService.GetAppInfoAsync();
        var isFirstStartApp = appInfo == null;
        // A missing AppInfo is the only first-start signal. The same object is passed on so the
        // upgrade branch can change and save it.
        await InitializeStorageAsync(isFirstStartApp, appInfo);
    }

    public async Task InitializeAsync()
    {
        // This sets AppNavInternal's base URI and routes its GoTo calls to the NavigationManager;
        // navigation through AppNavInternal needs this to have run.
        _appNavListenerInternal.Initialize();
    }

    private async Task InitializeStorageAsync(bool isFirstStartApp, AppInfo appInfo)
    {
        if (isFirstStartApp)
        {
            await _storageService.ClearAsync();
            // AppInfo is only saved after all seeding succeeds. If a step throws, no version is
            // stored, and the next start is again treated as a first start, which clears storage
            // and seeds again.
            appInfo = new AppInfo { Version = 1 };

            await _systemService.SetLanguageAsync("en");
            await _systemService.SetCurrencyAsync("usd");

            await InitFoldersAsync();
            await InitServersAsync();

            await _systemService.SetAppInfoAsync(appInfo);
            return;
        }

        // Only version 1 is upgraded. Version 2 or any other value leaves storage untouched.
        if (appInfo.Version == 1)
        {
            var autolock = await _storageService.GetIntAsync(LocalStorageKeys.AutoLock);

            // A value of 0 is replaced with 300. Any other value, such as 120, is kept as the
            // user's setting.
            if (autolock == 0)
            {
                await _storageService.SetAsync(LocalStorageKeys.AutoLock, 300);
            }

            appInfo.Version = 2;
            await _systemService.SetAppInfoAsync(appInfo);
        }
    }

    private async Task InitializeXrplClientAsync()
    {
        var server = await _serversService.GetCurrentServerAsync();
        var wallet = await _walletService.GetCurrentWalletIdAsync();
        // The client connects only when a current wallet id exists. The host falls back to
        // _defaultServer when no current server is stored.
        var connect = wallet != null;
        var host = server?.Host ?? _defaultServer;

        await _xrplClientService.Initialize(host, connect);

        if (connect) // Subscribe account
        {
            // The account is subscribed only when the current wallet resolves to a classic
            // address. A null address leaves the client connected but with no subscription.
            var address = await _walletService.GetCurrentWalletClassicAddress();
            if (address != null)
                await _xrplClientService.SubscribeAccount(address);
        }
    }

    private Task InitializeWalletConnectAsync()
    {
        return _walletConnect.InitializeAsync();
    }

    private async Task InitFoldersAsync()
    {
        await _walletFolderService.AddAsync("Default");
        await _walletFolderService.AddAsync("Primary");
        await _walletFolderService.AddAsync("Secondary");
    }

    private async Task InitServersAsync()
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
            Host = _defaultServer
        });
        await _serversService.AddAsync(new AddServerCommand
        {
            Host = "wss://xrpl.link"
        });

        // The first added server, s1, becomes the current one after all four are registered.
        await _serversService.SetCurrentServerIdAsync(ripple1.Id, false);
    }
}
