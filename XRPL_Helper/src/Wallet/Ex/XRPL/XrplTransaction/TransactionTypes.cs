/*
 * Maps each ledger TransactionType to the class used to read it and to the class used to build it.
 * ResponseType looks the type up in Responses and falls back to TransactionResponseCommon.
 * RequestType tries Requests first and then ResponseType, so a type with neither entry still
 * resolves to TransactionResponseCommon.
 */
using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Transactions;

namespace Wallet.Ex.XRPL.XrplTransaction;

/// <summary>
/// The class that holds each transaction type, as read from the ledger and as built to be signed.
/// </summary>
public static class TransactionTypes
{
    /// <summary>
    /// AccountSet has no entry here, so an AccountSet read from the ledger becomes a
    /// TransactionResponseCommon.
    /// </summary>
    public static readonly IReadOnlyDictionary<TransactionType, Type> Responses = new Dictionary<TransactionType, Type>
    {
        [TransactionType.Payment] = typeof(PaymentResponse),
        [TransactionType.OfferCreate] = typeof(OfferCreateResponse),
        [TransactionType.OfferCancel] = typeof(OfferCancelResponse),
        [TransactionType.TrustSet] = typeof(TrustSetResponse),
        [TransactionType.TicketCreate] = typeof(TicketCreateResponse),
        [TransactionType.AMMCreate] = typeof(AMMCreateResponse),
        [TransactionType.AMMDelete] = typeof(AMMDeleteResponse),
        [TransactionType.AMMBid] = typeof(AMMBidResponse),
        [TransactionType.AMMVote] = typeof(AMMVoteResponse),
        [TransactionType.AMMDeposit] = typeof(AMMDepositResponse),
        [TransactionType.AMMWithdraw] = typeof(AMMWithdrawResponse),
        [TransactionType.NFTokenAcceptOffer] = typeof(NFTokenAcceptOfferResponse),
        [TransactionType.NFTokenBurn] = typeof(NFTokenBurnResponse),
        [TransactionType.NFTokenCancelOffer] = typeof(NFTokenCancelOfferResponse),
        [TransactionType.NFTokenCreateOffer] = typeof(NFTokenCreateOfferResponse),
        [TransactionType.NFTokenMint] = typeof(NFTokenMintResponse),
        [TransactionType.NFTokenModify] = typeof(NFTokenModifyResponse),
    };

    /// <summary>
    /// Only six types can be built. Example: RequestType(AMMCreate) finds no entry and returns
    /// AMMCreateResponse, while RequestType(Payment) returns Payment.
    /// </summary>
    public static readonly IReadOnlyDictionary<TransactionType, Type> Requests = new Dictionary<TransactionType, Type>
    {
        [TransactionType.Payment] = typeof(Payment),
        [TransactionType.TrustSet] = typeof(TrustSet),
        [TransactionType.TicketCreate] = typeof(TicketCreate),
        [TransactionType.AccountSet] = typeof(AccountSet),
        [TransactionType.OfferCreate] = typeof(OfferCreate),
        [TransactionType.OfferCancel] = typeof(OfferCancel),
    };

    /// <summary>
    /// Never returns null. An unknown type yields the generic response class, whose parameterless
    /// constructor passes default as its type.
    /// </summary>
    public static Type ResponseType(TransactionType type) =>
        Responses.TryGetValue(type, out var t) ? t : typeof(TransactionResponseCommon);

    /// <summary>
    /// Types without a request class of their own use the response class.
    /// </summary>
    public static Type RequestType(TransactionType type) =>
        Requests.TryGetValue(type, out var t) ? t : ResponseType(type);
}
