namespace Wallet.Ex.XRPL.Extensions;

public static class AmountExtensions
{
    private const int XrpDecimals = 6;
    private const int TokenSignificantDigits = 15;

    /// <summary>
    /// Cuts an amount to what the ledger holds: XRP to whole drops (6 decimals), a token to 15
    /// significant digits. Digits beyond are dropped, never rounded up.
    /// </summary>
    public static decimal RoundTokenAmount(this decimal value, bool isXrp = false)
    {
        if (isXrp) return decimal.Round(value, XrpDecimals, MidpointRounding.ToZero);
        if (value == 0) return 0;
        var integerDigits = (int)Math.Floor(Math.Log10((double)Math.Abs(value))) + 1;
        var decimals = Math.Clamp(TokenSignificantDigits - integerDigits, 0, 28);
        return decimal.Round(value, decimals, MidpointRounding.ToZero);
    }

    public static decimal? RoundTokenAmount(this decimal? value, bool isXrp = false) =>
        value?.RoundTokenAmount(isXrp);
}
