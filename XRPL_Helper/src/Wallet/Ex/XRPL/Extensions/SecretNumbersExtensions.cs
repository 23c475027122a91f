namespace Wallet.Ex.XRPL.Extensions;

public static class SecretNumbersExtensions
{
    /// <summary>
    /// Checks one row (0-7) of secret numbers: six digits, the last being
    /// (first five as a number × (row × 2 + 1)) mod 9.
    /// </summary>
    public static bool CheckXummSum(this int row, string sixDigits)
    {
        if (sixDigits == null || sixDigits.Length != 6 || !sixDigits.All(char.IsAsciiDigit))
            return false;
        var value = int.Parse(sixDigits[..5]);
        return value * (row * 2 + 1) % 9 == sixDigits[5] - '0';
    }
}
