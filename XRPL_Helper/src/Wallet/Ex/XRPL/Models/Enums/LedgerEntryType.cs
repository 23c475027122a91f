using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Wallet.Ex.XRPL.Models.Enums;

/// <summary>
/// Ledger object types (JSON LedgerEntryType). NfTokenOffer and NfTokenPage are other spellings
/// of NFTokenOffer and NFTokenPage with the same values.
/// </summary>
[JsonConverter(typeof(StringEnumConverter))]
public enum LedgerEntryType
{
    AccountRoot,
    Amendments,
    AMM,
    Bridge,
    Check,
    Credential,
    DepositPreauth,
    DID,
    DirectoryNode,
    Escrow,
    FeeSettings,
    LedgerHashes,
    MPToken,
    MPTokenIssuance,
    NegativeUNL,
    NFTokenOffer,
    NfTokenOffer = NFTokenOffer,
    NFTokenPage,
    NfTokenPage = NFTokenPage,
    Offer,
    Oracle,
    PayChannel,
    RippleState,
    SignerList,
    Ticket,
    XChainOwnedClaimID,
    XChainOwnedCreateAccountClaimID
}
