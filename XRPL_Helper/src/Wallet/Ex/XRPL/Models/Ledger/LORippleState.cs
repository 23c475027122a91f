using Wallet.Ex.XRPL.Models.Common;

namespace Wallet.Ex.XRPL.Models.Ledger;

/// <summary>
/// A trust line; HighLimit/LowLimit carry each side's account as issuer.
/// </summary>
public class LORippleState : BaseLedgerEntry
{
    public Currency Balance { get; set; }
    public RippleStateFlags Flags { get; set; }
    public Currency HighLimit { get; set; }
    public Currency LowLimit { get; set; }
}

/// <summary>
/// The names without the lsf prefix stand for the same flags.
/// </summary>
[Flags]
public enum RippleStateFlags : uint
{
    lsfLowReserve = 0x00010000,
    LowReserve = lsfLowReserve,
    lsfHighReserve = 0x00020000,
    HighReserve = lsfHighReserve,
    lsfLowNoRipple = 0x00100000,
    LowNoRipple = lsfLowNoRipple,
    lsfHighNoRipple = 0x00200000,
    HighNoRipple = lsfHighNoRipple
}
