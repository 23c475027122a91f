/*
 * Turns an issuer's TransferRate into a fee percent and the fee owed on an amount.
 */
namespace Wallet.Ex.XRPL.Extensions;

/// <summary>
/// An issuer's TransferRate is 1 000 000 000 plus the fee in billionths: 1 002 000 000 is 0.2%.
/// </summary>
public static class TransferFeeExtensions
{
    private const decimal NoFeeRate = 1_000_000_000m;

    /// <summary>
    /// Null and 0 both mean no fee. Otherwise 1 002 000 000 minus NoFeeRate is 2 000 000, and
    /// dividing by 10 000 000 gives 0.2 percent.
    /// </summary>
    public static decimal GetTransferFeePercent(this uint? transferRate) =>
        transferRate is null or 0 ? 0 : (transferRate.Value - NoFeeRate) / 10_000_000m;

    public static decimal CalculateFeeAmount(uint? transferRate, decimal? amount) =>
        CalculateFeeAmountByPercent(transferRate.GetTransferFeePercent(), amount);

    /// <summary>
    /// A null amount counts as 0; 500 at 0.2 percent gives 1.
    /// </summary>
    public static decimal CalculateFeeAmountByPercent(decimal percent, decimal? amount) =>
        (amount ?? 0) * percent / 100m;
}
