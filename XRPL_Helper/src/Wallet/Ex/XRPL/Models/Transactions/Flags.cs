/*
 * Bit flags for the Offer ledger object and for the OfferCreate, TrustSet, NFTokenCreateOffer,
 * AMMDeposit and AMMWithdraw transactions. Each enum is [Flags] over uint, so values combine with
 * bitwise OR.
 */
namespace Wallet.Ex.XRPL.Models.Transactions;

/// <summary>
/// Flags of a ledger Offer object.
/// </summary>
[Flags]
public enum OfferFlags : uint
{
    /// <summary>
    /// Ledger bits differ from the OfferCreate transaction bits. lsfSell here is 0x00020000, while
    /// TfSell is 0x00080000 and 0x00020000 there means TfImmediateOrCancel.
    /// </summary>
    lsfPassive = 0x00010000,
    lsfSell = 0x00020000
}

[Flags]
public enum OfferCreateFlags : uint
{
    TfPassive = 0x00010000,
    TfImmediateOrCancel = 0x00020000,
    TfFillOrKill = 0x00040000,
    TfSell = 0x00080000
}

[Flags]
public enum TrustSetFlags : uint
{
    TfSetfAuth = 0x00010000,
    TfSetNoRipple = 0x00020000,
    TfClearNoRipple = 0x00040000,
    TfSetFreeze = 0x00100000,
    TfClearFreeze = 0x00200000
}

[Flags]
public enum NFTokenCreateOfferFlags : uint
{
    /// <summary>
    /// Unlike the other flags here, this one sits in the low bits.
    /// </summary>
    tfSellNFToken = 0x00000001
}

/// <summary>
/// Amount is tfTwoAsset, Amount2 tfTwoAssetIfEmpty.
/// </summary>
[Flags]
public enum AMMDepositFlags : uint
{
    LPToken = 0x00010000,
    SingleAsset = 0x00080000,
    Amount = 0x00100000,
    OneAssetLPToken = 0x00200000,
    LimitLPToken = 0x00400000,
    Amount2 = 0x00800000
}

/// <summary>
/// Amount is tfTwoAsset.
/// </summary>
[Flags]
public enum AMMWithdrawFlags : uint
{
    LPToken = 0x00010000,
    WithdrawAll = 0x00020000,
    SingleAsset = 0x00080000,
    Amount = 0x00100000,
    OneAssetLPToken = 0x00200000,
    LimitLPToken = 0x00400000
}
