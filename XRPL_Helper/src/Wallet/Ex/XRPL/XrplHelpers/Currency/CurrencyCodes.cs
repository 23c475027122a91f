using System.Text;

namespace Wallet.Ex.XRPL.XrplHelpers.Currency;

/// <summary>
/// Currency codes on the ledger are either three characters ("USD") or 40 hex digits holding up
/// to 20 ASCII bytes, right-padded with zeros.
/// </summary>
public static class CurrencyCodes
{
    public static bool IsHexCode(string code) =>
        code != null && code.Length == 40 && code.All(Uri.IsHexDigit);

    /// <summary>
    /// Readable name to the code sent on the wire: three characters or less stay as they are,
    /// a 40-hex code stays as it is, anything longer is ASCII-encoded to 40 hex digits.
    /// </summary>
    public static string ToCode(string name)
    {
        if (string.IsNullOrEmpty(name) || name.Length <= 3 || IsHexCode(name))
            return name;
        var hex = Convert.ToHexString(Encoding.ASCII.GetBytes(name));
        return hex.Length >= 40 ? hex[..40] : hex.PadRight(40, '0');
    }

    /// <summary>
    /// The wire code to the name shown to users: a 40-hex code is decoded when its bytes are
    /// printable ASCII (trailing zero bytes dropped), otherwise the code is returned unchanged.
    /// </summary>
    public static string ToName(string code)
    {
        if (!IsHexCode(code))
            return code;
        var bytes = Convert.FromHexString(code).Where(b => b != 0).ToArray();
        if (bytes.Length == 0 || bytes.Any(b => b < 0x20 || b > 0x7E))
            return code;
        return Encoding.ASCII.GetString(bytes);
    }
}
