/*
 * Names each ledger transaction type. StringEnumConverter writes and reads the member name as the
 * JSON TransactionType string.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Wallet.Ex.XRPL.Models.Enums;

/// <summary>
/// Transaction types (JSON TransactionType); the name is shown to users as the event label.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum TransactionType
{
    /// <summary>
    /// Members take their position as their value, so inserting one in the middle shifts every
    /// later number. Any integer form stored elsewhere would then map to a different type.
    /// </summary>
    AccountDelete,
    AccountSet,
    AMMBid,
    AMMClawback,
    AMMCreate,
    AMMDelete,
    AMMDeposit,
    AMMVote,
    AMMWithdraw,
    CheckCancel,
    CheckCash,
    CheckCreate,
    Clawback,
    CredentialAccept,
    CredentialCreate,
    CredentialDelete,
    DepositPreauth,
    DIDDelete,
    DIDSet,
    EnableAmendment,
    EscrowCancel,
    EscrowCreate,
    EscrowFinish,
    MPTokenAuthorize,
    MPTokenIssuanceCreate,
    MPTokenIssuanceDestroy,
    MPTokenIssuanceSet,
    NFTokenAcceptOffer,
    NFTokenBurn,
    NFTokenCancelOffer,
    NFTokenCreateOffer,
    NFTokenMint,
    NFTokenModify,
    OfferCancel,
    OfferCreate,
    OracleDelete,
    OracleSet,
    Payment,
    PaymentChannelClaim,
    PaymentChannelCreate,
    PaymentChannelFund,
    SetFee,
    SetRegularKey,
    SignerListSet,
    TicketCreate,
    TrustSet,
    UNLModify
}
