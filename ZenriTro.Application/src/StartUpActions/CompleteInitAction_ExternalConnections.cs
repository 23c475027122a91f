/*
 * Runs once start-up is complete and opens the ledger and wallet-link connections in the
 * background. The ledger client is pointed at the stored current server, or at the default
 * endpoint when there is none. It is asked to connect only when a wallet is selected, and in that
 * case the wallet's classic address is subscribed afterwards.
 */
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.Servers;
using ZenriTro.Application.Services.Wallet;
using ZenriTro.Application.Services.WalletConnect;
using ZenriTro.Application.Services.Xrpl;
using Microsoft.Extensions.Logging;
using DRAROVIO.Application.Core.StartUpActions;

namespace ZenriTro.Application.StartUpActions;

internal sealed class CompleteInitAction_ExternalConnections(
    IXrplClientService xrplClientService, 
    IWalletConnectService walletConnect,
    IWalletsService accountService,
    IServersService serversService,
    ILogger<CompleteInitAction_ExternalConnections> logger) : IAppCompleteInitAction
{
    /// <summary>
    /// Used when no current server is stored, or when the stored server has a null Host.
    /// </summary>
    private const string _defaultServer = "wss://xrplcluster.com";
    private readonly IXrplClientService _xrplClientService = xrplClientService;
    private readonly IWalletConnectService _walletConnect = walletConnect;
    private readonly IWalletsService _accountService = accountService;
    private readonly IServersService _serversService = serversService;
    private readonly ILogger<CompleteInitAction_ExternalConnections> _logger = logger;

    public async ValueTask ExecuteAsync()
    {
        // Neither task is awaited, so ExecuteAsync returns at once and both connections start side
        // by side; a failed ledger start is logged (wallet-link failures are logged by the service).
        _ = InitializeXrplClientAsync().ContinueWith(t => _logger.LogError(t.Exception, "Couldn't connect to the ledger"),
            TaskContinuationOptions.OnlyOnFaulted);
        _ = InitializeWalletConnectAsync();
    }

    async Task InitializeXrplClientAsync()
    {
        var server = await _serversService.GetCurrentServerAsync();
        // Only the presence of a current wallet id matters here; the id value itself is not used.
        var connect = (await _accountService.GetCurrentWalletIdAsync()).HasValue;
        await _xrplClientService.Initialize(server?.Host ?? _defaultServer, connect);

        if(connect)
        {
            var account = await _accountService.GetCurrentWalletClassicAddress();
            // The address lookup can still return null even when a wallet id exists, and then no
            // subscription is made.
            if(account != null)
            {
                // Subscribing happens only after Initialize has finished, so the client is already
                // set up for the chosen server.
                await _xrplClientService.SubscribeAccount(account);
            }
        }
    }

    Task InitializeWalletConnectAsync()
    {
        return _walletConnect.InitializeAsync();
    }
}
