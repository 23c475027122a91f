/*
 * Runs the wallet side of WalletConnect on top of the WalletKit client. InitializeAsync builds a
 * core client over local-storage-backed storage, attaches logging handlers to its relay, expirer
 * and pairing events, then creates the WalletKit client and attaches session and XRPL signing
 * handlers. Session proposals and sign requests become a TransactionDetailsDto, which is saved in
 * session storage under the transaction details key and passed to the confirm page through
 * navigation. ReturnSessionResponse answers a sign request with its Error or Response. ClearAsync
 * drops every session, wipes storage, detaches all handlers, disposes the client and initializes
 * again.
 */
using System.Collections.Concurrent;
using ZenriTro.Application.Constants;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Dtos.WalletConnect;
using ZenriTro.Application.Enums;
using ZenriTro.Application.Services.AppNavigation;
using ZenriTro.Application.Services.Snackbar;
using ZenriTro.Application.Services.Transactions;
using global::Wallet.Ex.XRPL.Models.Transactions;
using Microsoft.Extensions.Logging;
using Reown.Core;
using Reown.Core.Common;
using Reown.Core.Controllers;
using Reown.Core.Models;
using Reown.Core.Models.Expirer;
using Reown.Core.Models.MessageHandler;
using Reown.Core.Models.Pairing;
using Reown.Core.Models.Relay;
using Reown.Core.Network.Models;
using Reown.Core.Network.Websocket;
using Reown.Sign.Models;
using Reown.Sign.Models.Engine.Events;
using Reown.WalletKit;
using Wallet.Storage.Storage;
using ILocalStorageService = Wallet.Storage.Storage.ILocalStorageService;
using ISessionStorageService = Wallet.Storage.Storage.ISessionStorageService;
using IWalletsService = ZenriTro.Application.Services.Wallet.IWalletsService;

namespace ZenriTro.Application.Services.WalletConnect;

/// <summary>
/// Holds the single WalletKit client plus the services used to show proposals and requests to the
/// user and to record their details.
/// </summary>
public sealed class WalletConnectService : IWalletConnectService
{
    /// <summary>
    /// Set by InitializeAsync and null before it. It stays null if initialization fails before the
    /// client is created. Public members dereference it without checks, so they require a
    /// successful initialization.
    /// </summary>
    private WalletKitClient? _client;

    private readonly IWalletsService _walletService;
    private readonly IAppNavigationService _navService;
    private readonly ILocalStorageService _localStorageService;
    private readonly ISessionStorageService _sessionStorageService;
    private readonly ITransactionService _transactionService;
    private readonly SnackbarService _snackbarService;
    private readonly ILogger<WalletConnectService> _logger;

    /// <summary>
    /// Static, so every instance shares these options. InitializeAsync replaces Storage on each run
    /// and ClearAsync resets it to null.
    /// </summary>
    private static CoreOptions _options = new()
    {
        ProjectId = "YOUR_PROJECT_ID",
        Name = "SampleWallet",
        ConnectionBuilder = new WebsocketConnectionBuilder(),
    };

    /// <summary>
    /// Sent to dApps as the wallet's identity. Name is also passed as the client name to
    /// WalletKitClient.Init.
    /// </summary>
    private static Metadata metadata = new()
    {
        Description = "XRPL WEB3 Super Wallet",
        Icons = ["https://wallet.example/favicon.ico"],
        Name = "SampleWallet",
        Url = "https://wallet.example",
    };

    public WalletConnectService(IWalletsService walletService,
        IAppNavigationService navService,
        ILocalStorageService localStorageService,
        ISessionStorageService sessionStorageService,
        ITransactionService transactionService,
        SnackbarService snackbarService,
        ILogger<WalletConnectService> logger)
    {
        _walletService = walletService;
        _navService = navService;
        _localStorageService = localStorageService;
        _sessionStorageService = sessionStorageService;
        _transactionService = transactionService;
        _snackbarService = snackbarService;
        _logger = logger;
    }

    /// <summary>
    /// The order matters. Sessions are dropped while the client is still live, storage is cleared,
    /// and handlers are detached while _client is still set, because Unsubscribe reads it. Only
    /// then is the client disposed and nulled.
    /// </summary>
    public async Task ClearAsync()
    {
        // DropSessionAsync logs its own failures instead of throwing, so one bad topic does not
        // stop the rest from being dropped.
        foreach (var session in _client!.ActiveSessions.Values) await DropSessionAsync(session.Topic);

        // Empties the current storage so the client built by the following InitializeAsync starts
        // without the old data.
        await _options.Storage.Clear();

        Unsubscribe();

        _client.Dispose();

        _options.Storage = null!;
        _client = null;

        // Builds fresh storage and a fresh client, so the service is usable again once ClearAsync
        // returns.
        await InitializeAsync();
    }

    /// <summary>
    /// Core events are hooked before WalletKitClient.Init, so the handlers are already attached
    /// while the client starts. Any exception is caught, logged as critical and shown in a snackbar
    /// rather than rethrown. _client can therefore still be null, or be set but only partly wired,
    /// after a failure.
    /// </summary>
    public async Task InitializeAsync()
    {
        try
        {
            // A new storage object is created on every call over the same local storage service.
            _options.Storage = new WalletConnectStorageService(_localStorageService, _snackbarService);
            var core = new CoreClient(_options);

            SubscribeRelay(core);
            SubscribeExpire(core);
            SubscribePairing(core);

            _client = await WalletKitClient.Init(core, metadata, metadata.Name);

            SubscribeSession();

            // Only requests typed with the XRPL request and result classes are routed to
            // OnSignRequest.
            _client.Engine.SignClient.SessionRequestEvents<XrplSignTransactionRequest, XrplSignTransactionResult>()
                .OnRequest += OnSignRequest;
            _client.Engine.SignClient.PairingDeleted += SignClientOnPairingDeleted;
            _client.Engine.SignClient.SessionRejected += SignClientOnSessionRejected;
            _client.Engine.SignClient.SessionApproved += SignClientOnSessionApproved;

            await _client.Engine.SignClient.AddressProvider.LoadDefaultsAsync();
        }
        catch (Exception e)
        {
            _snackbarService.AddMessage(SnackMessageType.Error, "Error", "Couldn't initialize wallet connect");
            _logger.LogCritical(e, "Couldn't initialize wallet connect");
        }
    }

    /// <summary>
    /// Takes the core as a parameter because _client does not exist yet at this point.
    /// UnsubscribePairing reaches the same object through _client.CoreClient.
    /// </summary>
    private void SubscribePairing(CoreClient core)
    {
        core.Pairing.PairingCreated += PairingOnPairingCreated;
        core.Pairing.PairingDeleted += PairingOnPairingDeleted;
        core.Pairing.PairingExpired += PairingOnPairingExpired;
        core.Pairing.PairingPinged += PairingOnPairingPinged;
    }

    private void UnsubscribePairing()
    {
        _client!.CoreClient.Pairing.PairingCreated -= PairingOnPairingCreated;
        _client!.CoreClient.Pairing.PairingDeleted -= PairingOnPairingDeleted;
        _client!.CoreClient.Pairing.PairingExpired -= PairingOnPairingExpired;
        _client!.CoreClient.Pairing.PairingPinged -= PairingOnPairingPinged;
    }

    /// <summary>
    /// The pairing handlers only log. SerializeArgs returns null when serialization fails, and that
    /// null is logged as is.
    /// </summary>
    private void PairingOnPairingPinged(object? sender, PairingEvent e)
    {
        _logger.LogInformation("Pairing pinged: {Topic}", SerializeArgs(e));
    }

    private void PairingOnPairingExpired(object? sender, PairingEvent e)
    {
        _logger.LogInformation("Pairing expired: {Topic}", SerializeArgs(e));
    }

    private void PairingOnPairingDeleted(object? sender, PairingEvent e)
    {
        _logger.LogInformation("Pairing deleted: {Topic}", SerializeArgs(e));
    }

    private void PairingOnPairingCreated(object? sender, PairingCreatedEventArgs e)
    {
        _logger.LogInformation("Pairing created: {name}", SerializeArgs(e));
    }

    /// <summary>
    /// Subscribes with the same four handlers that UnsubscribeExpire removes; the two lists must be
    /// kept in step.
    /// </summary>
    private void SubscribeExpire(CoreClient core)
    {
        core.Expirer.Expired += ExpirerOnExpired;
        core.Expirer.Sync += ExpirerOnSync;
        core.Expirer.Created += ExpirerOnCreated;
        core.Expirer.Deleted += ExpirerOnDeleted;
    }

    private void UnsubscribeExpire()
    {
        _client!.CoreClient.Expirer.Expired -= ExpirerOnExpired;
        _client!.CoreClient.Expirer.Sync -= ExpirerOnSync;
        _client!.CoreClient.Expirer.Created -= ExpirerOnCreated;
        _client!.CoreClient.Expirer.Deleted -= ExpirerOnDeleted;
    }

    private void ExpirerOnDeleted(object? sender, ExpirerEventArgs e)
    {
        _logger.LogInformation("Expirer deleted: {Target}", SerializeArgs(e));
    }

    private void ExpirerOnCreated(object? sender, ExpirerEventArgs e)
    {
        _logger.LogInformation("Expirer created: {Target}", SerializeArgs(e));
    }

    /// <summary>
    /// Sync carries plain EventArgs, so only the base object is serialized.
    /// </summary>
    private void ExpirerOnSync(object? sender, EventArgs e)
    {
        _logger.LogInformation("Expirer has been synced {e}", SerializeArgs(e));
    }

    private void ExpirerOnExpired(object? sender, ExpirerEventArgs e)
    {
        _logger.LogInformation("Session expired: {Target}", SerializeArgs(e));
    }

    /// <summary>
    /// Every handler attached here has a matching removal in UnsubscribeRelay.
    /// </summary>
    private void SubscribeRelay(CoreClient core)
    {
        core.Relayer.OnConnected += RelayerOnOnConnected;
        core.Relayer.OnDisconnected += RelayerOnOnDisconnected;
        core.Relayer.OnErrored += RelayerOnOnErrored;
        core.Relayer.OnTransportClosed += RelayerOnOnTransportClosed;
        core.Relayer.OnConnectionStalled += RelayerOnOnConnectionStalled;
        core.Relayer.OnMessageReceived += RelayerOnOnMessageReceived;
    }

    private void UnsubscribeRelay()
    {
        _client!.CoreClient.Relayer.OnConnected -= RelayerOnOnConnected;
        _client!.CoreClient.Relayer.OnDisconnected -= RelayerOnOnDisconnected;
        _client!.CoreClient.Relayer.OnErrored -= RelayerOnOnErrored;
        _client!.CoreClient.Relayer.OnTransportClosed -= RelayerOnOnTransportClosed;
        _client!.CoreClient.Relayer.OnConnectionStalled -= RelayerOnOnConnectionStalled;
        _client!.CoreClient.Relayer.OnMessageReceived -= RelayerOnOnMessageReceived;
    }

    /// <summary>
    /// Logs the raw message text directly instead of serializing the event.
    /// </summary>
    private void RelayerOnOnMessageReceived(object? sender, MessageEvent e)
    {
        _logger.LogInformation("Relayer received message: {Message}", e.Message);
    }

    private void RelayerOnOnConnectionStalled(object? sender, EventArgs e)
    {
        _logger.LogWarning("Relayer connection stalled {e}", SerializeArgs(e));
    }

    private void RelayerOnOnTransportClosed(object? sender, EventArgs e)
    {
        _logger.LogWarning("Relayer transport closed {e}", SerializeArgs(e));
    }

    /// <summary>
    /// Passing the exception as the first argument keeps its stack trace in the log entry.
    /// </summary>
    private void RelayerOnOnErrored(object? sender, Exception e)
    {
        _logger.LogError(e, "Relayer error: {Error}", e.Message);
    }

    private void RelayerOnOnDisconnected(object? sender, EventArgs e)
    {
        _logger.LogWarning("Relayer disconnected {e}", SerializeArgs(e));
    }

    private void RelayerOnOnConnected(object? sender, EventArgs e)
    {
        _logger.LogInformation("Relayer connected {e}", SerializeArgs(e));
    }

    /// <summary>
    /// Maps each session to a DTO, with the first peer icon or null and the account taken from the
    /// first namespace. The list is sorted by peer name, so sessions named "B" and "A" come back as
    /// A, then B.
    /// </summary>
    public List<WalletConnectSessionDto> GetAllActiveSessions()
    {
        return _client!.ActiveSessions.Values.Select(x => new WalletConnectSessionDto
        {
            Topic = x.Topic,
            Icon = x.Peer.Metadata.Icons.FirstOrDefault(),
            Name = x.Peer.Metadata.Name,
            Account = GetAccount(x.Namespaces)
        }).OrderBy(x => x.Name).ToList();
    }

    public IDictionary<string, Session> GetActiveSessions()
    {
        return _client.ActiveSessions;
    }

    public bool SessionExist(string session)
    {
        return _client.ActiveSessions.ContainsKey(session);
    }

    /// <summary>
    /// The error message is sent to the peer as the disconnect reason. Failures are logged, not
    /// rethrown, so loops such as ClearAsync keep going.
    /// </summary>
    public async Task DropSessionAsync(string topic)
    {
        try
        {
            await _client!.DisconnectSession(topic, new Error { Message = "Disconnected by user" });
        }
        catch (Exception e)
        {
            _logger.LogError(e, "Couldn't drop session");
        }
    }

    /// <summary>
    /// Returns null when the topic is missing. The null-forgiving operator only silences the
    /// nullable warning, so callers must test for null.
    /// </summary>
    public Session TryGetActiveSession(string topic)
    {
        return _client.ActiveSessions.TryGetValue(topic, out var session) ? session : null!;
    }

    /// <summary>
    /// Returns the pairing task directly, so pairing errors reach the caller, unlike in
    /// DropSessionAsync.
    /// </summary>
    public Task PairAsync(string uri)
    {
        return _client.Pair(uri);
    }

    /// <summary>
    /// Only the single account passed in is offered to the dApp.
    /// </summary>
    public async Task ApproveSessionAsync(ProposalStruct proposal, string account)
    {
        await _client.ApproveSession(proposal, [account]);
    }

    /// <summary>
    /// Error takes precedence: a response is sent only when Error is null. OnSignRequest sets Error
    /// when it cannot build the details. The request Id and topic are passed so the reply goes back
    /// to that request on that topic.
    /// </summary>
    public async Task ReturnSessionResponse(
        RequestEventArgs<XrplSignTransactionRequest, XrplSignTransactionResult> e)
    {
        if (e.Error != null)
            await _client.CoreClient.MessageHandler.SendError<XrplSignTransactionRequest, XrplSignTransactionResult>(
                e.Request.Id,
                e.Topic, e.Error);
        else
            await _client.CoreClient.MessageHandler
                .SendResult<XrplSignTransactionRequest, XrplSignTransactionResult>(e.Request.Id, e.Topic, e.Response);
    }

    /// <summary>
    /// Must run after _client is assigned in InitializeAsync.
    /// </summary>
    private void SubscribeSession()
    {
        _client.SessionProposed += OnSessionProposed;
        _client.SessionConnected += OnSessionConnected;
        _client.SessionConnectionErrored += OnSessionConnectionErrored;
        _client.SessionDeleted += OnSessionDeleted;
        _client.SessionExpired += OnSessionExpired;
        _client.SessionExtended += OnSessionExtended;
        _client.SessionPinged += OnSessionPinged;
        _client.SessionUpdated += OnSessionUpdated;
    }

    private void UnsubscribeSession()
    {
        _client!.SessionProposed -= OnSessionProposed;
        _client!.SessionConnected -= OnSessionConnected;
        _client!.SessionConnectionErrored -= OnSessionConnectionErrored;
        _client!.SessionDeleted -= OnSessionDeleted;
        _client!.SessionExpired -= OnSessionExpired;
        _client!.SessionExtended -= OnSessionExtended;
        _client!.SessionPinged -= OnSessionPinged;
        _client!.SessionUpdated -= OnSessionUpdated;
    }

    private void OnSessionPinged(object? sender, SessionEvent e)
    {
        _logger.LogInformation("Session Pinged " + e.Topic);
    }

    private void OnSessionExtended(object? sender, SessionEvent e)
    {
        _logger.LogInformation("Session Extended: " + e.Topic);
    }

    /// <summary>
    /// Shows the updated message only for a topic that is still in the active sessions.
    /// </summary>
    private void OnSessionUpdated(object? sender, SessionUpdateEvent e)
    {
        var session = TryGetActiveSession(e.Topic);

        if (session != null)
            _snackbarService.AddMessage(SnackMessageType.Ok, "Session updated", session?.Peer?.Metadata?.Name);
    }

    private void OnSessionExpired(object? sender, Session session)
    {
        _snackbarService.AddMessage(SnackMessageType.Ok, "Session expired", session?.Peer?.Metadata?.Name);
    }

    private async void OnSessionDeleted(object? sender, SessionEvent e)
    {
        //session already deleted
        _snackbarService.AddMessage(SnackMessageType.Ok, "Disconnected", string.Empty);
    }

    private void OnSessionConnectionErrored(object? sender, Exception e)
    {
        _snackbarService.AddMessage(SnackMessageType.Error, "Connection error", e.ToString());
    }

    private void OnSessionConnected(object? sender, Session e)
    {
        _snackbarService.AddMessage(SnackMessageType.Ok, "Connected", e.Peer.Metadata.Name);
    }

    private void SignClientOnSessionRejected(object? sender, Session session)
    {
        _snackbarService.AddMessage(SnackMessageType.Ok, "Session rejected", session?.Peer?.Metadata?.Name);
    }

    private void SignClientOnSessionApproved(object? sender, Session session)
    {
        _snackbarService.AddMessage(SnackMessageType.Ok, "Session approved", session.Peer.Metadata.Name);
    }

    /// <summary>
    /// Tries to name the session tied to the deleted pairing. It takes the first storage entry that
    /// is a session collection and looks for a session whose PairingTopic equals the event topic.
    /// If the sender is not a Pairing, no collection exists or no session matches, the message is
    /// shown with an empty name.
    /// </summary>
    private async void SignClientOnPairingDeleted(object? sender, PairingEvent e)
    {
        if (sender is Pairing pairingController)
        {
            var list = (await pairingController.CoreClient.Storage.GetEntries()).FirstOrDefault(c => c is IEnumerable<Session>) as IEnumerable<Session>;
            if (list != null)
            {
                var deleted = list.FirstOrDefault(c => c.PairingTopic == e.Topic);

                if (deleted != null)
                {
                    _snackbarService.AddMessage(SnackMessageType.Ok, "Session deleted", deleted.Peer.Metadata.Name);
                    return;
                }
            }
        }

        _snackbarService.AddMessage(SnackMessageType.Ok, "Session deleted", string.Empty);
    }

    /// <summary>
    /// async void, so every exception must be caught inside; the catch below logs it and shows a
    /// snackbar. Proposals that name xrpl in neither the required nor the optional namespaces are
    /// rejected. Otherwise an Auth confirmation is built for the current wallet address.
    /// </summary>
    private async void OnSessionProposed(object? sender, SessionProposalEvent @event)
    {
        var proposal = @event.Proposal;

        try
        {
            var requiredNamespaces = proposal.RequiredNamespaces;
            var optionalNamespaces = proposal.OptionalNamespaces;

            if (!requiredNamespaces.ContainsKey("xrpl") && !optionalNamespaces.ContainsKey("xrpl"))
            {
                await _client.RejectSession(proposal, "Must contain xrpl network Namespace.");
                return;
            }

            var account = await _walletService.GetCurrentWalletClassicAddress();

            var details = new TransactionDetailsDto
            {
                Account = account,
                ServiceName = proposal.Proposer.Metadata.Name,
                ServiceIconUrl = proposal.Proposer.Metadata.Icons.FirstOrDefault(),
                Type = "Auth",
                ServiceType = TransactionServiceTypes.WalletConnect,
                Proposal = proposal,
                Details = new Dictionary<string, string>
                {
                    { "Url", proposal.Proposer.Metadata.Url }
                },
                Memo = proposal.Proposer.Metadata.Description
            };

            // Numbering keys per kind keeps dictionary keys unique, e.g. chain_1, chain_2, event_1.
            int namespaceNo = 1, chainNo = 1, eventNo = 1, methodNo = 1;
            // Only required namespaces are listed; optional namespaces add nothing to Details.
            foreach (var requiredNamespace in requiredNamespaces)
            {
                details.Details.Add($"namespace_{namespaceNo++}", requiredNamespace.Key);

                // Each kind numbers on from one namespace to the next, so a second namespace adds
                // chain_2 rather than repeating chain_1.
                foreach (var chain in requiredNamespace.Value.Chains) details.Details.Add($"chain_{chainNo++}", chain);

                foreach (var eventName in requiredNamespace.Value.Events) details.Details.Add($"event_{eventNo++}", eventName);

                foreach (var method in requiredNamespace.Value.Methods) details.Details.Add($"method_{methodNo++}", method);
            }

            // The same details object is stored under the transaction details key and passed to
            // navigation.
            await _sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, details);
            _navService.GoTo(PageUrls.TRANSACTION_CONFIRM, details);
        }
        catch (Exception e)
        {
            _logger.LogCritical(e, "Session init error");
            _snackbarService.AddMessage(SnackMessageType.Error, "Session Init", e.Message);
        }
    }

    /// <summary>
    /// Mirrors every subscription made in InitializeAsync and must run while _client is still set.
    /// </summary>
    private void Unsubscribe()
    {
        _logger.LogTrace("Unsubscribe wallet connect events");

        UnsubscribeRelay();
        UnsubscribeExpire();
        UnsubscribePairing();
        UnsubscribeSession();

        _client.Engine.SignClient.SessionRequestEvents<XrplSignTransactionRequest, XrplSignTransactionResult>()
            .OnRequest -= OnSignRequest;
        _client.Engine.SignClient.PairingDeleted -= SignClientOnPairingDeleted;
        _client.Engine.SignClient.SessionRejected -= SignClientOnSessionRejected;
        _client.Engine.SignClient.SessionApproved -= SignClientOnSessionApproved;
    }

    /// <summary>
    /// Takes the first account of the first namespace and keeps the part after the last colon. For
    /// example, "xrpl:1:rExample" becomes "rExample". Returns null when that namespace lists no
    /// account.
    /// </summary>
    private string GetAccount(Namespaces namespaces)
    {
        var account = namespaces.FirstOrDefault().Value.Accounts.FirstOrDefault();
        return account == null ? null : account.Split(':').Last();
    }

    /// <summary>
    /// Builds the confirm details from tx_json, then overwrites the service fields with this
    /// session's data. Autofill defaults to true when the dApp omits it. The request args are kept
    /// in DAppRequest so the outcome can later go to ReturnSessionResponse. If building fails,
    /// e.Error is set instead of throwing.
    /// </summary>
    private async Task OnSignRequest(RequestEventArgs<XrplSignTransactionRequest, XrplSignTransactionResult> e)
    {
        var request = e.Request;
        var tx = request.Params.tx_json;

        try
        {
            // May be null if the topic is no longer active; the null-conditional chains below then
            // leave the icon and name null.
            var session = TryGetActiveSession(e.Topic);

            var details = _transactionService.GetTransactionDetails(tx);
            // A different service type value from the one set for session proposals.
            details.ServiceType = TransactionServiceTypes.WalletConnection;
            details.Autofill = request.Params.autofill ?? true;
            details.ServiceIconUrl = session?.Peer?.Metadata?.Icons?.FirstOrDefault();
            details.ServiceName = session?.Peer?.Metadata?.Name;
            details.DAppRequest = e;

            await _sessionStorageService.SetAsync(SessionStorageKeys.TransactionDetails, details);
            _navService.GoTo(PageUrls.TRANSACTION_CONFIRM, details);
        }
        catch (Exception exc)
        {
            _logger.LogError(exc, exc.Message);
            e.Error = new Error { Message = exc.Message };
        }
    }

    /// <summary>
    /// Used only for logging. Any serialization exception yields null, so a logging handler never
    /// throws because of odd event args.
    /// </summary>
    private static string SerializeArgs(object e)
    {
        try
        {
            return System.Text.Json.JsonSerializer.Serialize(e, jsonOptions);
        }
        catch (Exception _)
        {
            return null;
        }
    }

    /// <summary>
    /// IncludeFields makes public fields of event args appear in the output, not just properties.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions jsonOptions = new System.Text.Json.JsonSerializerOptions
    {
        WriteIndented = true,
        IncludeFields = true
    };
}
