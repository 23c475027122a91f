using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Wallet.Ex.XRPL;
using Wallet.Ex.XRPL.Interop;
using Wallet.Ex.XRPL.Models;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Ex.XRPL.Models.Utils;
using XRPL_Helper.Subscribe;

namespace ZenriTro.Application.Services.Xrpl;

/// <summary>
/// Contract for one XRPL connection shared by wallet, balance, history and submit features.
/// </summary>
public interface IXrplClientService
{
    #region Client Interop
    /// <summary>
    /// Connection and stream events from the XRPL client. Subscribers stay attached across
    /// ReconnectAsync, so handlers must tolerate events from a different server.
    /// </summary>
    event OnError? OnError;
    event OnConnected? OnConnected;
    event OnDisconnect? OnDisconnect;
    event OnLedgerClosed? OnLedgerClosed;
    event OnTransaction? OnTransaction;
    event OnManifestReceived? OnManifestReceived;
    event OnPeerStatusChange? OnPeerStatusChange;
    event OnConsensusPhase? OnConsensusPhase;
    event OnPathFind? OnPathFind;
    #endregion

    /// <summary>
    /// Reserve amounts used when checking whether an account can open a trust line or stay funded.
    /// InitFeeInfo refreshes them, so they can be stale until it has run against the current
    /// server.
    /// </summary>
    Currency LineReserveFee { get; }
    Currency AccReserveFee { get; }
    public XrplAccountNotifier AccountNotifier { get; }


    Task Initialize(string server, bool autoConnect);
    Task ConnectAsync();
    Task ReconnectAsync(string server);
    Task DisconnectAsync();
    Task<bool> IsConnected();

    Task InitFeeInfo();

    // Wallet
    Task<XrplWallet> WalletGenerate();
    /// <summary>
    /// A null algorithm leaves it to xrpl.js to infer.
    /// </summary>
    Task<XrplWallet> WalletFromSeed(string seed, string? algorithm = null);
    Task<XrplWallet> WalletFromMnemonic(string mnemonic, string derivationPath, string? algorithm = null);
    Task<XrplWallet> WalletFromXumm(string xummNumbers, string? algorithm = null);

    // 잔액 조회
    Task<decimal?> GetXrpBalance(string address, string ledgerIndex = "validated", string? ledgerHash = null);
    Task<uint> GetLedgerIndex();
    Task<string> Url();

    // 트랜잭션
    Task<Submit> Submit(ITransactionCommon tx, XrplWallet wallet, bool autoFill);
    /// <summary>
    /// Untyped overload for transactions that have no ITransactionCommon model. With autoFill set,
    /// fields left out of the dictionary are expected to be completed before signing.
    /// </summary>
    Task<Submit> Submit(Dictionary<string, object> tx, XrplWallet wallet, bool autoFill);

    // 계정/서버 정보
    Task<AccountInfo> AccountInfo(AccountInfoRequest request);
    Task<ServerInfo> ServerInfo();

    // 심플한 구독
    Task<object> Subscribe(SubscribeRequest request);
    Task<object> Unsubscribe(UnsubscribeRequest request);
    Task<object> SubscribeAccount(string account);
    /// <summary>
    /// Takes no account: the implementation remembers the account given to SubscribeAccount.
    /// </summary>
    Task<object> UnsubscribeAccount();

    // 조회
    Task<List<BaseLedgerEntry>> AllAccountObjects(string account, string? type = null, bool deletionBlockersOnly = false, CancellationToken cancel = default);
    Task<AccountTransactions> AccountTransactions(AccountTransactionsRequest request);
    Task<List<AccountBalanceChanges>> GetBalanceChanges(Meta tx);

    Task<bool> IsValidAddress(string address);
    Task<bool> IsValidClassicAddress(string classicAddress);
    Task<bool> IsValidXAddress(string xAddress);
    Task<XrplXAddress> XAddressToClassicAddress(string xAddress);
    /// <summary>
    /// The limit caps each request page, not the size of the returned list, which gathers every
    /// page until cancelled.
    /// </summary>
    Task<List<TrustLine>> AllAccountLines(string account, bool includePeer = false, int limit = 100, CancellationToken cancel = default);
    Task<LedgerEntryResponse> LedgerEntry(LedgerEntryRequest request);

    /// <summary>
    /// Returns the trust line state of specific token between two accounts.
    /// </summary>
    Task<LORippleState> AccountTokenState(string account, string issue, string currencyCode);

    /// <summary>
    /// Retrieves the <see cref="TrustLine"/> objects representing the balance between two accounts.
    /// </summary>
    /// <param name="account">The account to check the TrustLine of.</param>
    /// <param name="peer">The account on the other end of the TrustLine.</param>
    /// <param name="currencyCode">The token ticker (ex: USD).</param>
    /// <param name="limit">Integer sets a limit on the number of trust lines returned in one call. Defaults to 100.</param>
    /// <param name="cancel"><see cref="CancellationToken"/> (optional)</param>
    Task<List<TrustLine>> FindPeer(string account, string peer, string currencyCode, int limit = 100, CancellationToken cancel = default);

    Task<TransactionSummary> Tx(TxRequest request);
}
