/*
 * Wraps a JavaScript XRPL client, reached through XrpJsInterop, as a .NET service: it connects,
 * reconnects and disconnects, subscribes to one remembered account, pages through account objects
 * and trust lines, and passes the other calls straight through. Transaction stream messages go
 * from the interop to OnTransactionReceived, then to the public OnTransaction event, and from
 * there to the shared AccountNotifier. Connect, disconnect and error callbacks arrive through the
 * static XrpJsCallbacks events; each one is logged and then raised again as this service's own
 * event. After each connect, the reserve values are read into static fields and the remembered
 * account is subscribed again.
 */
using ZenriTro.Application.Services.Snackbar;
using Microsoft.Extensions.Logging;
using Microsoft.JSInterop;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using Wallet.Ex.XRPL.Exceptions;
using Wallet.Ex.XRPL.Interop;
using Wallet.Ex.XRPL.Models;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Subscriptions;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Ex.XRPL.Models.Utils;
using Wallet.Ex.XRPL.Subscribe;
using XRPL_Helper.Extensions;

namespace ZenriTro.Application.Services.Xrpl;

[SuppressMessage( "ReSharper", "InconsistentNaming" )]
internal class XrplClientService : IXrplClientService, IAsyncDisposable
{
    /// <summary>
    /// Static, so every instance of the service shares the last reserve values read by InitFeeInfo;
    /// both stay null until the first successful InitFeeInfo.
    /// </summary>
    private static Currency? _lineReserveFee;
    private static Currency? _accReserveFee;
    
    /// <summary>
    /// Shows the user-facing results of connecting and reconnecting.
    /// </summary>
    private readonly SnackbarService _snackbarService;
    private readonly ILogger<XrplClientService> _logger;
    /// <summary>
    /// The code shown never reads or assigns this field; IsConnected asks the interop instead.
    /// </summary>
    private bool _isConnected;
    private readonly XrpJsInterop _xrpJsInterop;

    /// <summary>
    /// Every instance hands out the same singleton notifier. SubscribeAccount, SendSubscribeAccount
    /// and UnsubscribeAccount keep its account in step with Account.
    /// </summary>
    public XRPL_Helper.Subscribe.XrplAccountNotifier AccountNotifier => XRPL_Helper.Subscribe.XrplAccountNotifier.Instance;
    
    /// <summary>
    /// Holds the account to subscribe again after each connect. Only SubscribeAccount sets it and
    /// only UnsubscribeAccount clears it.
    /// </summary>
    private string? Account { get; set; }
    public uint? networkID { get; set; }
    
    public event OnLedgerClosed? OnLedgerClosed;
    public event OnTransaction? OnTransaction;
    public event OnManifestReceived? OnManifestReceived;
    public event OnPeerStatusChange? OnPeerStatusChange;
    public event OnConsensusPhase? OnConsensusPhase;
    public event OnPathFind? OnPathFind;
    public event OnMessageReceived? OnMessage;

    public event OnConnected? OnConnected;
    public event OnError? OnError;
    public event OnDisconnect? OnDisconnect;

    public Currency? LineReserveFee
    {
        get
        {
            if ( _lineReserveFee != null )
            {
                // Returns a fresh Currency that copies only Value, so a caller that changes the
                // result leaves the shared cached value untouched.
                return new Currency
                {
                    Value = _lineReserveFee.Value
                };
            }

            return null;
        }
    }
    
    public Currency? AccReserveFee
    {
        get
        {
            if ( _accReserveFee != null )
            {
                // Works like LineReserveFee: returns a copy of the cached base reserve, or null
                // before InitFeeInfo has run.
                return new Currency
                {
                    Value = _accReserveFee.Value
                };
            }

            return null;
        }
    }
    
    public XrplClientService( IJSRuntime js, SnackbarService snackbarService, ILogger<XrplClientService> logger )
    {
        _snackbarService = snackbarService;
        _logger = logger;
        _xrpJsInterop = new XrpJsInterop( js );
        
        // Builds the transaction chain: interop stream, then OnTransactionReceived, then
        // OnTransaction, then AccountNotifier.
        _xrpJsInterop.OnTransaction += OnTransactionReceived;
        OnTransaction += AccountNotifier.OnTransaction;

        // These are static events, so this instance stays reachable from them until DisposeAsync
        // removes the handlers.
        XrpJsCallbacks.OnConnected += OnConnectedReceive;
        XrpJsCallbacks.OnDisconnect += OnDisconnectReceive;
        XrpJsCallbacks.OnError += OnErrorReceive;
    }
    
    public async Task Initialize( string server, bool autoConnect )
    {
        await _xrpJsInterop.Initialize( server );
        // With autoConnect false, the caller has to call ConnectAsync or ReconnectAsync itself
        // before requests can use a connection.
        if ( autoConnect )
        {
            await ConnectAndSubscribe();
        }
    }

    /// <summary>
    /// Used as the interop's disconnect handler. It waits three seconds, then runs the full retry
    /// sequence with its default settings.
    /// </summary>
    private async Task ConnectionOnDisconnect( int? code )
    {
        await Task.Delay( 3000 );
        await ConnectAndSubscribe();
    }
    
    /// <summary>
    /// Retries by calling itself with currentAttempt one higher. With the defaults, attempt 0 runs
    /// at once and attempts 1 to 3 each wait 10000 ms first, so there are at most four tries.
    /// NotConnectedException and XrplException lead to another try; cancellation and other
    /// exceptions end the sequence after a message.
    /// </summary>
    private async Task ConnectAndSubscribe( int reconnectCount = 3, int currentAttempt = 0, int reconnectTimeout = 10000 )
    {
        // Url is awaited before the try, so an exception thrown here goes to the caller and is not
        // handled by the catch blocks below.
        string url = await Url();
        try
        {
            OnMessage?.Invoke( $"Connecting to {url} attempt # {currentAttempt}" );
            if ( currentAttempt > 0 )
            {
                await Task.Delay( reconnectTimeout );
            }
            
            OnMessage?.Invoke( "Connecting to the wss server: " + url );
            await ConnectAsync();
            
            _snackbarService.AddMessage( SnackMessageType.Ok, "Connected to server", url );
        }
        catch ( NotConnectedException e )
        {
            OnMessage?.Invoke( $"Error connecting to {url}:{Environment.NewLine}{e}" );

            ++currentAttempt;
            // When currentAttempt is past reconnectCount, for example 4 against the default 3, no
            // more calls are made.
            if ( currentAttempt <= reconnectCount )
            {
                OnMessage?.Invoke( $"Failed to connect to server... #{currentAttempt}" );
                await ConnectAndSubscribe( reconnectCount, currentAttempt, reconnectTimeout );
            }
            
            // This line runs after the recursive call returns as well as when no retry is left.
            _snackbarService.AddMessage( SnackMessageType.Error, "Failed to connect to server", url );
        }
        catch ( XrplException e )
        {
            OnMessage?.Invoke( $"Error connecting to {url}:{Environment.NewLine}{e}" );
			
            ++currentAttempt;
            // On this path, a failure is reported only through OnMessage; no snackbar message is
            // added.
            if ( currentAttempt <= reconnectCount )
            {
                OnMessage?.Invoke( $"Failed to connect to server... #{currentAttempt}" );
                await ConnectAndSubscribe( reconnectCount, currentAttempt, reconnectTimeout );
            }
        }
        catch ( OperationCanceledException )
        {
            OnMessage?.Invoke( $"Connection cancelled" );
            _snackbarService.AddMessage( SnackMessageType.Error, "Connection cancelled", url );
        }
        catch ( Exception e )
        {
            OnMessage?.Invoke( $"Error connecting to {url}:{Environment.NewLine}{e}" );
			
            _snackbarService.AddMessage( SnackMessageType.Error, "Failed to connect to server", url );
        }
    }

    /// <summary>
    /// Only passes the stream message on. It completes at once and does not wait for any
    /// subscriber.
    /// </summary>
    private Task OnTransactionReceived( TransactionStream response )
    {
        OnTransaction?.Invoke( response );
        return Task.CompletedTask;
    }

    public async Task InitFeeInfo()
    {
        // Reads the validated ledger's reserves. ReserveInc is the extra reserve for each owned
        // object, such as a trust line, and ReserveBase is the reserve for the account itself.
        ServerState serverState = await _xrpJsInterop.ServerState();

        string lineReserveFee = serverState.State.ValidatedLedger.ReserveInc.ToString();
        string accReserveFee = serverState.State.ValidatedLedger.ReserveBase.ToString();

        // Both values are stored as strings made with ToString, and they replace the static cache
        // that all instances share.
        _lineReserveFee = new Currency
        {
            Value = lineReserveFee
        };
        _accReserveFee = new Currency
        {
            Value = accReserveFee
        };
    }
    
    public async Task ConnectAsync()
    {
		// Removed first, so the handler stays attached once however often this runs.
		_xrpJsInterop.OnDisconnect     -= ConnectionOnDisconnect;
		_xrpJsInterop.OnDisconnect     += ConnectionOnDisconnect;
        
        // Steps run in order: connect, read the fees, then subscribe the account again. The fee
        // and subscription requests need the live connection.
        await _xrpJsInterop.ConnectAsync();
        
        await InitFeeInfo();

        // A remembered account is subscribed again after each connect, because a new connection
        // starts with none of the earlier subscriptions.
        if ( !string.IsNullOrWhiteSpace( Account ) )
        {
            OnMessage?.Invoke( "Subscription to account " + Account );
            await SendSubscribeAccount( Account );
            OnMessage?.Invoke( "Subscription successful." );
        }
    }
    
    public async Task ReconnectAsync( string server )
    {
        // The automatic reconnect handler is detached while the server is switched, so a
        // disconnect raised during the switch does not start ConnectAndSubscribe. It is attached
        // again only after the subscription is restored.
        _xrpJsInterop.OnDisconnect -= ConnectionOnDisconnect;

        await _xrpJsInterop.ReconnectAsync( server );
        
        await InitFeeInfo();
        
        if ( !string.IsNullOrWhiteSpace( Account ) )
        {
            await SendSubscribeAccount( Account );
        }

        _xrpJsInterop.OnDisconnect += ConnectionOnDisconnect;
        
        _snackbarService.AddMessage( SnackMessageType.Ok, "Connected to server", server );
    }

    public async Task DisconnectAsync()
    {
        // The handler is removed first, so this deliberate disconnect does not lead to an
        // automatic reconnect.
        _xrpJsInterop.OnDisconnect -= ConnectionOnDisconnect;
        await _xrpJsInterop.DisconnectAsync();
    }
    
    public async Task<bool> IsConnected()
    {
        return await _xrpJsInterop.IsConnected();
    }
    
    public async Task< XrplWallet > WalletGenerate()
    {
        return await _xrpJsInterop.WalletGenerate();
    }

    public async Task< XrplWallet > WalletFromSeed( string seed, string? algorithm = null )
    {
        return await _xrpJsInterop.WalletFromSeed( seed, algorithm );
    }

    public async Task<XrplWallet> WalletFromMnemonic( string mnemonic, string derivationPath, string? algorithm = null )
    {
        return await _xrpJsInterop.WalletFromMnemonic( mnemonic, derivationPath, algorithm );
    }
    
    public async Task<XrplWallet> WalletFromXumm( string xummNumbers, string? algorithm = null )
    {
        return await _xrpJsInterop.WalletFromXumm( xummNumbers, algorithm );
    }

    public async Task<decimal?> GetXrpBalance( string address, string ledgerIndex = "validated", string? ledgerHash = null )
    {
        return await _xrpJsInterop.GetXrpBalance( address, ledgerIndex, ledgerHash );
    }
    
    public async Task<uint> GetLedgerIndex()
    {
        return await _xrpJsInterop.GetLedgerIndex();
    }

    public async Task<string> Url()
    {
        return await _xrpJsInterop.Url();
    }
    
    public async Task<Submit> Submit( ITransactionCommon tx, XrplWallet wallet, bool autoFill )
    {
        return await _xrpJsInterop.Submit( tx, wallet, autoFill );
    }
    
    public async Task<Submit> Submit( Dictionary<string, object> tx, XrplWallet wallet, bool autoFill )
    {
        return await _xrpJsInterop.Submit( tx, wallet, autoFill );
    }

    public async Task<AccountInfo> AccountInfo( AccountInfoRequest request )
    {
        return await _xrpJsInterop.AccountInfo( request );
    }

    public Task<ServerInfo> ServerInfo()
    {
        return _xrpJsInterop.ServerInfo();
    }
    
    public Task<object?> Subscribe( SubscribeRequest request )
    {
        return _xrpJsInterop.Subscribe( request );
    }
    
    /// <summary>
    /// This completes with null, sending nothing, when no account is set.
    /// </summary>
    public Task<object?> UnsubscribeAccount()
    {
        // Completes with null and sends nothing when no account is subscribed.
        if ( string.IsNullOrWhiteSpace( Account ) )
        {
            return Task.FromResult<object?>( null );
        }

        AccountNotifier.SetAccount( null );

        // The request is built before Account is cleared, because it needs the current value. Once
        // Account is null, later connects no longer subscribe it again.
        UnsubscribeRequest request = new UnsubscribeRequest
        {
            Accounts = [Account]
        };
        Account = null;

        return _xrpJsInterop.Unsubscribe( request );
    }
    
    /// <summary>
    /// This completes with null without sending a request when the account equals Account. The
    /// account is remembered, so each connect subscribes it again.
    /// </summary>
    public Task<object?> SubscribeAccount( string account )
    {
        // The comparison is ordinal and case-sensitive, so the same address written in a different
        // case is sent again and replaces Account.
        if ( Account == account )
        {
            return Task.FromResult<object?>( null );
        }

        Account = account;
        return SendSubscribeAccount( account );
    }

    private Task<object?> SendSubscribeAccount( string account )
    {
        // The notifier is pointed at the account before the request goes out, so transactions that
        // arrive right after subscribing are sent to it.
        AccountNotifier.SetAccount( account );

        SubscribeRequest request = new SubscribeRequest
		{
			Accounts = [account]
		};
        
        return _xrpJsInterop.Subscribe( request );
    }
    
    public Task<object?> Unsubscribe( UnsubscribeRequest request )
    {
        return _xrpJsInterop.Unsubscribe( request );
    }
    
    /// <summary>
    /// Fetches up to 400 objects per request and follows the server's Marker until a response has
    /// none. Each later page is appended to the list from the first page, which is the list
    /// returned. Cancellation is checked only before each request, so a request already in progress
    /// runs to completion.
    /// </summary>
    public async Task<List<BaseLedgerEntry>> AllAccountObjects( string account, string? type = null, bool deletionBlockersOnly = false, CancellationToken cancel = default )
    {
        // Check if the operation has been cancelled
        cancel.ThrowIfCancellationRequested();

        AccountObjects accountObjects = await _xrpJsInterop.AccountObjects(
            new AccountObjectsRequest( account )
            {
                Limit = 400,
                Type = type,
                DeletionBlockersOnly = deletionBlockersOnly
            } );

        List<BaseLedgerEntry> objects = accountObjects.AccountObjectList;
        while ( accountObjects.Marker != null )
        {
            // Check for cancellation on each iteration
            cancel.ThrowIfCancellationRequested();
			
            accountObjects = await _xrpJsInterop.AccountObjects(
				new AccountObjectsRequest( account )
				{
					Limit = 400,
					Marker = accountObjects.Marker,
					Type = type,
					DeletionBlockersOnly = deletionBlockersOnly
                } );
            
            if ( accountObjects.AccountObjectList.Count > 0 )
            {
                objects.AddRange( accountObjects.AccountObjectList );
            }
        }

        return objects;
    }
    
    public Task<AccountTransactions?> AccountTransactions( AccountTransactionsRequest request )
    {
        return _xrpJsInterop.AccountTransactions( request );
    }
    
    public Task<List<AccountBalanceChanges>?> GetBalanceChanges( Meta? tx )
    {
        return _xrpJsInterop.GetBalanceChanges( tx );
    }
    
    /// <summary>
    /// Pages through trust lines in the same way as AllAccountObjects, with a page size set by the
    /// caller.
    /// </summary>
    public async Task<List<TrustLine>> AllAccountLines
    (
        string account,
        bool includePeer = false,
        int limit = 100,
        CancellationToken cancel = default
    )
    {
        // Check if the operation has been cancelled
        cancel.ThrowIfCancellationRequested();

        AccountLines accountLines = await _xrpJsInterop.AccountLines(
            new AccountLinesRequest( account ) { Limit = limit }
        );
        
        // With includePeer false, only lines whose peer limit is zero are kept, for example a line
        // where the other side has set no limit of its own.
        List< TrustLine > lines = includePeer
            ? accountLines.TrustLines
            : accountLines.TrustLines.Where( l => l.LimitPeerAsNumber == 0 ).ToList();

        // The first request and the first cancellation check are outside this try, so failures
        // there go to the caller. Failures on later pages, including cancellation, are only
        // logged, and the lines gathered so far are returned.
        try
        {
            while ( accountLines.Marker != null )
            {
                // Check for cancellation on each iteration
                cancel.ThrowIfCancellationRequested();

                accountLines = await _xrpJsInterop.AccountLines(
                    new AccountLinesRequest( account ) { Limit = limit, Marker = accountLines.Marker }
                );

                List<TrustLine>? filteredTrustLines = includePeer
                    ? accountLines.TrustLines
                    : accountLines.TrustLines.Where( l => l.LimitPeerAsNumber == 0 ).ToList();
                if ( filteredTrustLines.Count > 0 )
                {
                    lines.AddRange( filteredTrustLines );
                }
            }
        }
        catch ( Exception e )
        {
            _logger.LogError( "Failed to get the entire TrustLine list. " + e.Message );
        }

        return lines;
    }
    
    public Task<LedgerEntryResponse?> LedgerEntry( LedgerEntryRequest request )
    {
        return _xrpJsInterop.LedgerEntry( request );
    }
    
    public async Task<LORippleState?> AccountTokenState( string account, string issuer, string currencyCode )
    {
        // Returns null when the issuer is blank, without sending a request.
        if ( string.IsNullOrWhiteSpace( issuer ) )
        {
            return null;
        }
        
        // A RippleState entry is found by its two addresses and a currency code.
        // XrplCurrencyValidCode converts the code to the form the ledger uses.
        LedgerEntryRequest ledgerEntryRequest = new LedgerEntryRequest
        {
            RippleState = new RippleState
            {
                Addresses = [account, issuer],
                Currency = currencyCode.XrplCurrencyValidCode()
            }
        };
        LedgerEntryResponse? response = await LedgerEntry( ledgerEntryRequest );

        // The as cast gives null when the returned node is some other ledger object type.
        return response!.Node as LORippleState;
    }
    
    public Task<List<TrustLine>?> FindPeer
    (
        string account,
        string peer,
        string currencyCode,
        int limit = 100,
        CancellationToken cancel = default
    )
    {
        return _xrpJsInterop.FindPeer( account, peer, currencyCode, limit, cancel );
    }
    
    public Task<TransactionSummary?> Tx( TxRequest request )
    {
        return _xrpJsInterop.Tx( request );
    }
    
    public Task<bool> IsValidAddress( string address )
    {
        return _xrpJsInterop.IsValidAddress( address );
    }

    public Task<bool> IsValidClassicAddress( string classicAddress )
    {
        return _xrpJsInterop.IsValidClassicAddress( classicAddress );
    }

    public Task<bool> IsValidXAddress( string xAddress )
    {
        return _xrpJsInterop.IsValidXAddress( xAddress );
    }
    
    /// <summary>
    /// Removes the handlers added in the constructor, including those on the static XrpJsCallbacks
    /// events. It does not disconnect and does not detach ConnectionOnDisconnect.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        _xrpJsInterop.OnTransaction    -= OnTransactionReceived;
        OnTransaction                  -= AccountNotifier.OnTransaction;
        
        XrpJsCallbacks.OnConnected     -= OnConnectedReceive;
        XrpJsCallbacks.OnDisconnect    -= OnDisconnectReceive;
        XrpJsCallbacks.OnError         -= OnErrorReceive;
    }

    public Task< XrplXAddress > XAddressToClassicAddress( string xAddress )
    {
        return _xrpJsInterop.XAddressToClassicAddress( xAddress );
    }
    
    private async Task OnConnectedReceive()
    {
        string url = await Url();
        _logger.LogInformation( $"Connected to {url}" );

        // The event is copied to no local variable; when several handlers are attached, Invoke
        // runs them all but only the last handler's task is awaited.
        if ( OnConnected != null )
        {
            await OnConnected.Invoke();
        }
    }
    
    private async Task OnDisconnectReceive( int? code )
    {
        string url = await Url();
        _logger.LogInformation( $"Disconnected from {url}. Code: {code}" );

        if ( OnDisconnect != null )
        {
            await OnDisconnect.Invoke( code );
        }
    }
    
    private async Task OnErrorReceive( string code, string message, BaseResponse data )
    {
        string url = await Url();
        // Serializes the response compactly and leaves out null properties, so the log entry stays
        // on one line.
        string dataJson = JsonSerializer.Serialize(
            data, new JsonSerializerOptions
            {
                WriteIndented          = false,
                DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
            } );
        
        _logger.LogError(
            "Error received from {Url}. Code: {Code}. Message: {Message}. Data: {@Data}",
            url, code, message, dataJson );

        // Raised after logging, with the original data object rather than the JSON string.
        if ( OnError != null )
        {
            await OnError.Invoke( code, message, data );
        }
    }
}
