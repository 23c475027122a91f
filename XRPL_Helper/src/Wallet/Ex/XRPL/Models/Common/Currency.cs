using System.Globalization;
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.XrplHelpers.Currency;

namespace Wallet.Ex.XRPL.Models.Common;

/// <summary>
/// A ledger amount: XRP as a string of drops, a token as {currency, issuer, value}.
/// A currency with no code set is XRP.
/// </summary>
[JsonConverter(typeof(CurrencyConverter))]
public class Currency
{
    public const decimal DropsPerXrp = 1_000_000m;

    public string CurrencyCode { get; set; } = "XRP";

    public string Issuer { get; set; }

    /// <summary>
    /// Raw wire value: drops for XRP, decimal text for a token.
    /// </summary>
    public string Value { get; set; }

    /// <summary>
    /// Numeric view of Value (drops for XRP); text that is not a number reads as 0.
    /// </summary>
    public decimal ValueAsNumber
    {
        get
        {
            if (string.IsNullOrWhiteSpace(Value)) return 0;
            const NumberStyles styles = NumberStyles.Float;
            if (decimal.TryParse(Value, styles, CultureInfo.InvariantCulture, out var d)) return d;
            // Token values may exceed decimal's range (e.g. "9999999999999999e80").
            if (double.TryParse(Value, styles, CultureInfo.InvariantCulture, out var dbl))
                return dbl > (double)decimal.MaxValue ? decimal.MaxValue : dbl < (double)decimal.MinValue ? decimal.MinValue : (decimal)dbl;
            return 0;
        }
        set => Value = value.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Value in XRP (drops / 1 000 000) for XRP, null for a token. Setting it writes whole drops.
    /// </summary>
    public decimal? ValueAsXrp
    {
        get => IsXrp() ? ValueAsNumber / DropsPerXrp : null;
        set
        {
            if (value.HasValue)
                Value = decimal.Round(value.Value * DropsPerXrp, 0).ToString("0", CultureInfo.InvariantCulture);
        }
    }

    public string CurrencyValidName => IsXrp() ? "XRP" : CurrencyCodes.ToName(CurrencyCode);

    public bool IsXrp() => (CurrencyCode == null || CurrencyCode == "XRP") && string.IsNullOrEmpty(Issuer);

    public decimal? GetValue() => IsXrp() ? ValueAsXrp : ValueAsNumber;

    public override string ToString() =>
        IsXrp() ? $"{GetValue()?.ToString(CultureInfo.InvariantCulture)} XRP" : $"{Value} {CurrencyValidName} ({Issuer})";
}
