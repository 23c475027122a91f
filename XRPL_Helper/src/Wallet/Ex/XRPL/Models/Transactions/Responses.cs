/*
 * Transaction classes as read from the ledger, one per type. Each passes its TransactionType to
 * the base so the type stays fixed. TransactionTypes maps the ledger's type to these classes, and
 * types missing from that map fall back to TransactionResponseCommon. Properties bind to JSON keys
 * of the same name. The AMM classes name the pool by Asset and Asset2 as IssuedCurrency and keep
 * amounts as Currency. NFTokenAcceptOfferValue groups an accepted offer with its token and its
 * transaction.
 */
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Common.Common;
using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Ledger;

namespace Wallet.Ex.XRPL.Models.Transactions;

public class PaymentResponse : TransactionResponseCommon, IPayment
{
    public PaymentResponse() : base(TransactionType.Payment) { }

    public Currency Amount { get; set; }
    /// <summary>
    /// Both Amount and DeliverMax are kept, so whichever of the two fields the reply carries is
    /// read and the other stays null.
    /// </summary>
    public Currency DeliverMax { get; set; }
    public string Destination { get; set; }
}

public class OfferCreateResponse : TransactionResponseCommon
{
    public OfferCreateResponse() : base(TransactionType.OfferCreate) { }

    /// <summary>
    /// Read through RippleDateTimeConverter; null when the transaction has no expiration field.
    /// </summary>
    [JsonConverter(typeof(RippleDateTimeConverter))]
    public DateTime? Expiration { get; set; }

    /// <summary>
    /// Nullable, so a transaction with no Flags field reads as null rather than as no bits set.
    /// </summary>
    public OfferCreateFlags? Flags { get; set; }
    public uint? OfferSequence { get; set; }
    public Currency TakerGets { get; set; }
    public Currency TakerPays { get; set; }
}

public class OfferCancelResponse : TransactionResponseCommon
{
    public OfferCancelResponse() : base(TransactionType.OfferCancel) { }

    /// <summary>
    /// Non-nullable, so a missing field reads as 0 and cannot be told apart from a real 0.
    /// </summary>
    public uint OfferSequence { get; set; }
}

public class TrustSetResponse : TransactionResponseCommon
{
    public TrustSetResponse() : base(TransactionType.TrustSet) { }

    public TrustSetFlags? Flags { get; set; }
    public Currency LimitAmount { get; set; }
}

public class TicketCreateResponse : TransactionResponseCommon
{
    public TicketCreateResponse() : base(TransactionType.TicketCreate) { }

    /// <summary>
    /// Nullable here, while the request class TicketCreate holds a plain uint, so a missing count
    /// reads as null on this side only.
    /// </summary>
    public uint? TicketCount { get; set; }
}

public class AMMCreateResponse : TransactionResponseCommon
{
    public AMMCreateResponse() : base(TransactionType.AMMCreate) { }

    /// <summary>
    /// AMMCreate carries its two deposits as Currency amounts, while the other AMM classes name the
    /// pool by Asset and Asset2.
    /// </summary>
    public Currency Amount { get; set; }
    public Currency Amount2 { get; set; }
}

public class AMMDeleteResponse : TransactionResponseCommon
{
    public AMMDeleteResponse() : base(TransactionType.AMMDelete) { }

    public IssuedCurrency Asset { get; set; }
    public IssuedCurrency Asset2 { get; set; }
}

public class AMMBidResponse : TransactionResponseCommon
{
    public AMMBidResponse() : base(TransactionType.AMMBid) { }

    public IssuedCurrency Asset { get; set; }
    public IssuedCurrency Asset2 { get; set; }
}

public class AMMVoteResponse : TransactionResponseCommon
{
    public AMMVoteResponse() : base(TransactionType.AMMVote) { }

    public IssuedCurrency Asset { get; set; }
    public IssuedCurrency Asset2 { get; set; }
}

public class AMMDepositResponse : TransactionResponseCommon
{
    public AMMDepositResponse() : base(TransactionType.AMMDeposit) { }

    public IssuedCurrency Asset { get; set; }
    public IssuedCurrency Asset2 { get; set; }
    public Currency Amount { get; set; }
    public Currency Amount2 { get; set; }
    public Currency EPrice { get; set; }
    public Currency LPTokenOut { get; set; }
    /// <summary>
    /// Read as AMMDepositFlags, where Amount and Amount2 stand for the tfTwoAsset and
    /// tfTwoAssetIfEmpty bits, not for the amount fields of the same names.
    /// </summary>
    public AMMDepositFlags? Flags { get; set; }
}

public class AMMWithdrawResponse : TransactionResponseCommon
{
    public AMMWithdrawResponse() : base(TransactionType.AMMWithdraw) { }

    public IssuedCurrency Asset { get; set; }
    public IssuedCurrency Asset2 { get; set; }
    public Currency Amount { get; set; }
    public Currency Amount2 { get; set; }
    public Currency EPrice { get; set; }
    public Currency LPTokenIn { get; set; }
    /// <summary>
    /// In AMMWithdrawFlags, Amount stands for the tfTwoAsset bit; WithdrawAll has no deposit
    /// counterpart.
    /// </summary>
    public AMMWithdrawFlags? Flags { get; set; }
}

public class NFTokenAcceptOfferResponse : TransactionResponseCommon
{
    public NFTokenAcceptOfferResponse() : base(TransactionType.NFTokenAcceptOffer) { }

    public Currency NFTokenBrokerFee { get; set; }
    /// <summary>
    /// Offer IDs kept as strings; each stays null when the transaction has no such field.
    /// </summary>
    public string NFTokenBuyOffer { get; set; }
    public string NFTokenSellOffer { get; set; }
}

public class NFTokenBurnResponse : TransactionResponseCommon
{
    public NFTokenBurnResponse() : base(TransactionType.NFTokenBurn) { }

    public string NFTokenID { get; set; }
    public string Owner { get; set; }
}

public class NFTokenCancelOfferResponse : TransactionResponseCommon
{
    public NFTokenCancelOfferResponse() : base(TransactionType.NFTokenCancelOffer) { }

    /// <summary>
    /// Null when the field is absent, not an empty list, so callers must check before iterating.
    /// </summary>
    public List<string> NFTokenOffers { get; set; }
}

public class NFTokenCreateOfferResponse : TransactionResponseCommon
{
    public NFTokenCreateOfferResponse() : base(TransactionType.NFTokenCreateOffer) { }

    public Currency Amount { get; set; }
    public string Destination { get; set; }

    [JsonConverter(typeof(RippleDateTimeConverter))]
    public DateTime? Expiration { get; set; }

    /// <summary>
    /// Example: a sell offer reads as tfSellNFToken (1); a transaction without a Flags field reads
    /// as null.
    /// </summary>
    public NFTokenCreateOfferFlags? Flags { get; set; }
    public string NFTokenID { get; set; }
    public string Owner { get; set; }
}

public class NFTokenMintResponse : TransactionResponseCommon
{
    public NFTokenMintResponse() : base(TransactionType.NFTokenMint) { }

    public string Issuer { get; set; }
    public string URI { get; set; }
}

public class NFTokenModifyResponse : TransactionResponseCommon
{
    public NFTokenModifyResponse() : base(TransactionType.NFTokenModify) { }

    public string NFTokenID { get; set; }
    public string URI { get; set; }
}

/// <summary>
/// What an accepted NFT offer changed: the offer taken, the token and the transaction.
/// </summary>
public class NFTokenAcceptOfferValue
{
    public NFToken Nft { get; set; }
    /// <summary>
    /// The offer as a ledger object, so its raw Flags bit 1 tells a sell offer from a buy offer.
    /// </summary>
    public LONFTokenOffer Offer { get; set; }
    public NFTokenAcceptOfferResponse Response { get; set; }
}
