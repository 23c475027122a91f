/*
 * Turns numbers into short display strings. The decimal and double overloads pick a tier by
 * absolute value: scientific notation from 1e18 up, a Q/T/B/M/K suffix with up to three decimals
 * down to 1000, digit grouping from 100, six decimals down to 0.000001, scientific below that, and
 * "0" for zero. The int overload stops at B and has no scientific tiers. FormatSmallNumber instead
 * writes the zeros after the point as an HTML subscript count.
 */
using System.Globalization;
using System.Linq;
using System.Numerics;
using Wallet.Ex.XRPL.Models.Common;
using XRPL_Helper.Extensions;

namespace ZenriTro.Application.Helpers;

public static class ValueHelpers
{
    /// <summary>
    /// The tier is chosen by magnitude, and the signed value is divided, so the minus sign is kept.
    /// Example: -1234567m falls in the million tier, and -1.234567 with "#,##0.###M" gives
    /// "-1.235M"; 150.5m gives "150.5"; 0.0000001m is below 0.000001 and gives "1E-7".
    /// </summary>
    public static string ToDecimalFormat(this decimal value)
    {
        var absValue = Math.Abs(value);
        return absValue switch
        {
            _ when absValue >= 1000000000000000000m => value.ToString("0.###E+0", CultureInfo.InvariantCulture),
            _ when absValue >= 1000000000000000m => (value / 1000000000000000m).ToString("#,##0.###Q", CultureInfo.InvariantCulture),
            _ when absValue >= 1000000000000m => (value / 1000000000000m).ToString("#,##0.###T", CultureInfo.InvariantCulture),
            _ when absValue >= 1000000000m => (value / 1000000000m).ToString("#,##0.###B", CultureInfo.InvariantCulture),
            _ when absValue >= 1000000m => (value / 1000000m).ToString("#,##0.###M", CultureInfo.InvariantCulture),
            _ when absValue >= 1000m => (value / 1000m).ToString("#,##0.###K", CultureInfo.InvariantCulture),
            _ when absValue >= 100m => value.ToString("#,#.######", CultureInfo.InvariantCulture),
            _ when absValue >= 0.000001m => value.ToString("#0.######", CultureInfo.InvariantCulture),
            _ when absValue > 0 => value.ToString("0.###E+0", CultureInfo.InvariantCulture),
            _ => "0"
        };
    }

    /// <summary>
    /// Uses the same thresholds and format strings as the decimal ToDecimalFormat.
    /// </summary>
    public static string ToShortValueString(this double value)
    {
        var absValue = Math.Abs(value);
        return absValue switch
        {
            _ when absValue >= 1e18 => value.ToString("0.###E+0", CultureInfo.InvariantCulture),
            _ when absValue >= 1e15 => (value / 1e15).ToString("#,##0.###Q", CultureInfo.InvariantCulture),
            _ when absValue >= 1e12 => (value / 1e12).ToString("#,##0.###T", CultureInfo.InvariantCulture),
            _ when absValue >= 1e9 => (value / 1e9).ToString("#,##0.###B", CultureInfo.InvariantCulture),
            _ when absValue >= 1e6 => (value / 1e6).ToString("#,##0.###M", CultureInfo.InvariantCulture),
            _ when absValue >= 1000 => (value / 1000).ToString("#,##0.###K", CultureInfo.InvariantCulture),
            _ when absValue >= 100 => value.ToString("#,#.######", CultureInfo.InvariantCulture),
            _ when absValue >= 0.000001 => value.ToString("#0.######", CultureInfo.InvariantCulture),
            _ when absValue > 0 => value.ToString("0.###E+0", CultureInfo.InvariantCulture),
            _ => "0"
        };
    }

    /// <summary>
    /// Divides by a double so the fraction survives: 1500 gives "1.5K" rather than "1K". Values
    /// under 100 print as plain integers, because an int has no fraction that would need scientific
    /// form.
    /// </summary>
    public static string ToShortValueString(this int value)
    {
        var absValue = Math.Abs(value);
        return absValue switch
        {
            _ when absValue >= 1000000000 => (value / 1000000000d).ToString("#,##0.###B", CultureInfo.InvariantCulture),
            _ when absValue >= 1000000 => (value / 1000000d).ToString("#,##0.###M", CultureInfo.InvariantCulture),
            _ when absValue >= 1000 => (value / 1000d).ToString("#,##0.###K", CultureInfo.InvariantCulture),
            _ when absValue >= 100 => value.ToString("#,#.######", CultureInfo.InvariantCulture),
            _ => value.ToString("#0.######", CultureInfo.InvariantCulture)
        };
    }

    /// <summary>
    /// A null input returns null rather than "0", so callers must handle a missing string.
    /// </summary>
    public static string ToDecimalFormat(this decimal? value)
    {
        return value == null ? null : value.Value.ToDecimalFormat();
    }

    public static string ToDecimalFormat(this Currency currency)
    {
        // A null currency yields null instead of throwing.
        if (currency == null) return null;
        var val = currency.GetValue().ToDecimalFormat();
        if (val == null) return null;
        // The currency name is cut to its first three characters by GetShortString, e.g. "12.5
        // USD".
        return val + " " + currency.CurrencyValidName.GetShortString(3);
    }

    /// <summary>
    /// Returns HTML: for magnitudes below 1, the zeros after the point become a count inside a sub
    /// element, so the result must be rendered as markup, not as escaped text.
    /// </summary>
    public static string FormatSmallNumber(this decimal value)
    {
        if (value == 0m)
        {
            return "0";
        }

        // The mantissa keeps at most three decimals, so the subscript form shows at most four
        // significant digits, rounded.
        var exponentialForm = value.ToString("0.###E+0", CultureInfo.InvariantCulture);

        if (!exponentialForm.Contains('E'))
        {
            return exponentialForm;
        }

        var parts = exponentialForm.Split('E');
        var baseValue = decimal.Parse(parts[0], CultureInfo.InvariantCulture);
        var exponent = int.Parse(parts[1], CultureInfo.InvariantCulture);

        // Magnitudes of 1 or more need no subscript and return the full invariant representation.
        if (exponent >= 0)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        // Example: 0.0000123m formats as "1.23E-5", giving exponent -5, zeroCount 4, digits "123"
        // and the result "0.0<sub>4</sub>123"; -0.05m gives "-0.0<sub>1</sub>5".
        var zeroCount = Math.Abs(exponent) - 1;
        var significantDigits = Math.Abs(baseValue).ToString("G", CultureInfo.InvariantCulture)
            .Replace(".", "").TrimEnd('0');

        var sign = baseValue < 0 ? "-" : "";
        return $"{sign}0.0<sub>{zeroCount}</sub>{significantDigits}";
    }

    /// <summary>
    /// Double counterpart of the decimal FormatSmallNumber, with the same steps and output shape.
    /// </summary>
    public static string FormatSmallNumber(this double value)
    {
        if (value == 0)
        {
            return "0";
        }

        var exponentialForm = value.ToString("0.###E+0", CultureInfo.InvariantCulture);

        if (!exponentialForm.Contains('E'))
        {
            return exponentialForm;
        }

        var parts = exponentialForm.Split('E');
        var baseValue = double.Parse(parts[0], CultureInfo.InvariantCulture);
        var exponent = int.Parse(parts[1], CultureInfo.InvariantCulture);

        if (exponent >= 0)
        {
            return value.ToString(CultureInfo.InvariantCulture);
        }

        var zeroCount = Math.Abs(exponent) - 1;
        var significantDigits = Math.Abs(baseValue).ToString("G", CultureInfo.InvariantCulture)
            .Replace(".", "").TrimEnd('0');

        var sign = baseValue < 0 ? "-" : "";
        return $"{sign}0.0<sub>{zeroCount}</sub>{significantDigits}";
    }

}
