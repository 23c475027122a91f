/*
 * Models an account's root ledger object: balance, flags, owner count, sequence and an optional
 * transfer rate.
 */
using Wallet.Ex.XRPL.Models.Common;

namespace Wallet.Ex.XRPL.Models.Ledger;

public class LOAccountRoot : BaseLedgerEntry
{
    public string Account { get; set; }
    public Currency Balance { get; set; }
    public AccountRootFlags Flags { get; set; }
    public uint OwnerCount { get; set; }
    public uint Sequence { get; set; }
    /// <summary>
    /// Nullable, so an account without a transfer rate reads as null rather than 0.
    /// </summary>
    public uint? TransferRate { get; set; }
}

[Flags]
public enum AccountRootFlags : uint
{
    LsfDefaultRipple = 0x00800000
}
