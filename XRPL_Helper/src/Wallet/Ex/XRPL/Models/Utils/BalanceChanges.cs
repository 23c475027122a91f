/*
 * Holds per-account balance changes read from JSON and converts one currency amount into a
 * Common.Currency, parsing native amounts into a decimal ValueAsXrp while issued amounts keep
 * their string Value.
 */
using Newtonsoft.Json;

namespace Wallet.Ex.XRPL.Models.Utils;

public class AccountBalanceChanges
{
    [JsonProperty("account")] public string Account { get; set; } = null!;
    [JsonProperty("balances")] public List<AccountBalanceChangesCurrency> Balances { get; set; } = null!;
}

public class AccountBalanceChangesCurrency
{
    /// <summary>
    /// Runs after the property initializers, so JSON lacking a currency field leaves "XRP" rather
    /// than null.
    /// </summary>
    public AccountBalanceChangesCurrency()
    {
        CurrencyCode = "XRP";
    }

    [JsonProperty("currency")]
    public string CurrencyCode { get; set; } = null!;
    
    [JsonProperty("value")]
    public string Value { get; set; } = null!;
    
    [JsonProperty("issuer")]
    public string? Issuer { get; set; } = null!;
}

public static class AccountBalanceChangesCurrencyExtensions
{
    public static Common.Currency? GetCurrency(this AccountBalanceChangesCurrency? currency)
    {
        if (currency != null)
        {
            if (!currency.IsXrp())
            {
                return new Common.Currency
                    { Value = currency.Value, Issuer = currency.Issuer, CurrencyCode = currency.CurrencyCode };
            }

            return new Common.Currency
                {
                    ValueAsXrp = currency.Value.GetValue(), Issuer = currency.Issuer, CurrencyCode = currency.CurrencyCode
                };
        }

        // Null input yields null.
        return null;
    }

    /// <summary>
    /// True only for code XRP or XAH with no issuer; a null entry gives false.
    /// </summary>
    public static bool IsXrp(this AccountBalanceChangesCurrency currency) =>
        currency?.CurrencyCode is "XRP" or "XAH" && currency.Issuer == null;

    private static decimal GetValue(this string value)
    {
        if (!string.IsNullOrWhiteSpace(value))
        {
            // Invariant culture with sign, point and exponent allowed, so "-1.5e2" gives -150;
            // other text throws FormatException.
            return decimal.Parse(value, System.Globalization.NumberStyles.AllowLeadingSign |
                                        System.Globalization.NumberStyles.AllowDecimalPoint |
                                        System.Globalization.NumberStyles.AllowExponent,
                System.Globalization.CultureInfo.InvariantCulture);
        }

        // Empty or whitespace text reads as zero.
        return decimal.Zero;
    }
}
