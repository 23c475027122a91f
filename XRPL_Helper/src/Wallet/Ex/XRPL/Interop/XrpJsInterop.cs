using Microsoft.JSInterop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wallet.Ex.XRPL.Exceptions;
using Wallet.Ex.XRPL.Models;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Subscriptions;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Ex.XRPL.Models.Utils;

namespace Wallet.Ex.XRPL.Interop;

/// <summary>
/// The ledger client over the JS module of this library (xrpl.js). The page has one client; every
/// instance works on it and hears its transaction stream. Requests, transactions and answers cross
/// as JSON written and read with Newtonsoft, so rippled's field names reach the models unchanged.
/// Connection failures throw NotConnectedException, other ledger errors XrplException with the
/// server's message (e.g. "Account not found.").
/// </summary>
public class XrpJsInterop
{
    private const string ModulePath = "./_content/XRPL_Helper/xrplInterop.js";

    private static readonly JsonSerializerSettings RequestSettings = new()
    {
        NullValueHandling = NullValueHandling.Ignore
    };

    private readonly Lazy<Task<IJSObjectReference>> _moduleTask;
    private DotNetObjectReference<XrpJsInterop>? _reference;

    public event OnTransaction? OnTransaction;
    public event OnDisconnect? OnDisconnect;

    public XrpJsInterop( IJSRuntime js )
    {
        _moduleTask = new Lazy<Task<IJSObjectReference>>(
            () => js.InvokeAsync<IJSObjectReference>( "import", ModulePath ).AsTask() );
    }

    /// <summary>
    /// Points the page's client at the server (a new client when the server differs) and, on the
    /// first call, adds this instance to the listeners of its streams.
    /// </summary>
    public async Task Initialize( string server )
    {
        DotNetObjectReference<XrpJsInterop>? reference = null;
        if ( _reference == null )
        {
            reference = _reference = DotNetObjectReference.Create( this );
        }

        await Call<object>( "initialize", server, reference );
    }

    public Task ConnectAsync() => Call<object>( "connect" );

    public Task ReconnectAsync( string server ) => Call<object>( "reconnect", server );

    public Task DisconnectAsync() => Call<object>( "disconnect" );

    public Task<bool> IsConnected() => Call<bool>( "isConnected" );

    public Task<string> Url() => Call<string>( "url" );

    public Task<XrplWallet> WalletGenerate() => Call<XrplWallet>( "walletGenerate" );

    public Task<XrplWallet> WalletFromSeed( string seed, string? algorithm = null ) =>
        Call<XrplWallet>( "walletFromSeed", seed, algorithm );

    public Task<XrplWallet> WalletFromMnemonic( string mnemonic, string? derivationPath = null, string? algorithm = null ) =>
        Call<XrplWallet>( "walletFromMnemonic", mnemonic, derivationPath, algorithm );

    /// <param name="xummNumbers">The eight rows of six secret digits, separated by spaces.</param>
    public Task<XrplWallet> WalletFromXumm( string xummNumbers, string? algorithm = null ) =>
        Call<XrplWallet>( "walletFromSecretNumbers", xummNumbers, algorithm );

    /// <returns>The balance in XRP.</returns>
    public Task<decimal?> GetXrpBalance( string address, string ledgerIndex = "validated", string? ledgerHash = null ) =>
        Call<decimal?>( "getXrpBalance", address, ledgerIndex, ledgerHash );

    public Task<uint> GetLedgerIndex() => Call<uint>( "getLedgerIndex" );

    /// <summary>
    /// Autofills the transaction when asked, signs it with the wallet's keys and submits it.
    /// </summary>
    public Task<Submit> Submit( ITransactionCommon tx, XrplWallet wallet, bool autoFill ) =>
        Call<Submit>( "submit", JsonConvert.SerializeObject( tx, RequestSettings ), wallet, autoFill );

    public Task<Submit> Submit( Dictionary<string, object> tx, XrplWallet wallet, bool autoFill ) =>
        Call<Submit>( "submit", JsonConvert.SerializeObject( tx, RequestSettings ), wallet, autoFill );

    public Task<AccountInfo> AccountInfo( AccountInfoRequest request ) =>
        Request<AccountInfo>( "account_info", request, "validated" );

    public Task<ServerInfo> ServerInfo() => Request<ServerInfo>( "server_info", null );

    public Task<ServerState> ServerState() => Request<ServerState>( "server_state", null );

    public Task<object?> Subscribe( SubscribeRequest request ) => Request<object?>( "subscribe", request );

    public Task<object?> Unsubscribe( UnsubscribeRequest request ) => Request<object?>( "unsubscribe", request );

    public Task<AccountObjects> AccountObjects( AccountObjectsRequest request ) =>
        Request<AccountObjects>( "account_objects", request );

    public Task<AccountLines> AccountLines( AccountLinesRequest request ) =>
        Request<AccountLines>( "account_lines", request );

    public Task<AccountTransactions?> AccountTransactions( AccountTransactionsRequest request ) =>
        Request<AccountTransactions?>( "account_tx", request );

    public Task<TransactionSummary?> Tx( TxRequest request ) => Request<TransactionSummary?>( "tx", request );

    public Task<LedgerEntryResponse?> LedgerEntry( LedgerEntryRequest request ) =>
        Request<LedgerEntryResponse?>( "ledger_entry", request, "validated" );

    /// <summary>
    /// The account's trust lines with the peer in the currency, gathered page by page.
    /// </summary>
    public async Task<List<TrustLine>?> FindPeer( string account, string peer, string currencyCode, int limit = 100,
        CancellationToken cancel = default )
    {
        List<TrustLine> lines = new();
        object? marker = null;
        do
        {
            cancel.ThrowIfCancellationRequested();

            JObject request = JObject.FromObject(
                new AccountLinesRequest( account ) { Limit = limit, Marker = marker },
                JsonSerializer.Create( RequestSettings ) );
            request["peer"] = peer;

            AccountLines page = await Request<AccountLines>( "account_lines", request );
            lines.AddRange( page.TrustLines.Where( l => l.Currency == currencyCode ) );
            marker = page.Marker;
        } while ( marker != null );

        return lines;
    }

    public Task<List<AccountBalanceChanges>?> GetBalanceChanges( Meta? meta ) =>
        Call<List<AccountBalanceChanges>?>( "getBalanceChanges", JsonConvert.SerializeObject( meta, RequestSettings ) );

    public Task<bool> IsValidAddress( string address ) => Call<bool>( "isValidAddress", address );

    public Task<bool> IsValidClassicAddress( string classicAddress ) =>
        Call<bool>( "isValidClassicAddress", classicAddress );

    public Task<bool> IsValidXAddress( string xAddress ) => Call<bool>( "isValidXAddress", xAddress );

    public Task<XrplXAddress> XAddressToClassicAddress( string xAddress ) =>
        Call<XrplXAddress>( "xAddressToClassicAddress", xAddress );

    /// <summary>A validated transaction of a subscribed account, as rippled streams it.</summary>
    [JSInvokable]
    public Task Transaction( string json )
    {
        TransactionStream? response = JsonConvert.DeserializeObject<TransactionStream>( json );
        return OnTransaction?.Invoke( response! ) ?? Task.CompletedTask;
    }

    [JSInvokable]
    public Task Disconnected( int? code )
    {
        return OnDisconnect?.Invoke( code ) ?? Task.CompletedTask;
    }

    /// <param name="ledgerIndex">The ledger asked for unless the request names one.</param>
    private Task<T> Request<T>( string command, object? request, string? ledgerIndex = null )
    {
        string? json = request == null ? null : JsonConvert.SerializeObject( request, RequestSettings );
        return Call<T>( "request", command, json, ledgerIndex );
    }

    private async Task<T> Call<T>( string identifier, params object?[] args )
    {
        IJSObjectReference module = await _moduleTask.Value;
        string json = await module.InvokeAsync<string>( identifier, args );
        Answer<T> answer = JsonConvert.DeserializeObject<Answer<T>>( json )!;

        if ( answer.Error != null )
        {
            if ( answer.Error.Connection )
            {
                throw new NotConnectedException( answer.Error.Message );
            }

            throw new XrplException( answer.Error.Message );
        }

        return answer.Result!;
    }

    private sealed class Answer<T>
    {
        [JsonProperty( "result" )] public T? Result { get; set; }
        [JsonProperty( "error" )] public AnswerError? Error { get; set; }
    }

    private sealed class AnswerError
    {
        [JsonProperty( "connection" )] public bool Connection { get; set; }
        [JsonProperty( "name" )] public string? Name { get; set; }
        [JsonProperty( "message" )] public string Message { get; set; } = "";
        [JsonProperty( "data" )] public JToken? Data { get; set; }
    }
}
