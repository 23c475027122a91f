using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Subscriptions;

namespace Wallet.Ex.XRPL.Interop;

/// <summary>
/// Handlers of the ledger client's events. The stream payloads without a model of their own
/// (ledger, manifest, peer status, consensus, path find) are the stream message as read from JSON.
/// </summary>
public delegate Task OnConnected();
public delegate Task OnDisconnect( int? code );
public delegate Task OnError( string code, string message, BaseResponse data );
public delegate Task OnTransaction( TransactionStream response );
public delegate Task OnLedgerClosed( object message );
public delegate Task OnManifestReceived( object message );
public delegate Task OnPeerStatusChange( object message );
public delegate Task OnConsensusPhase( object message );
public delegate Task OnPathFind( object message );
