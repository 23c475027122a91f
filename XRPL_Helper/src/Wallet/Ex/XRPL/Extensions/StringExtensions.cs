using System.Text;

namespace Wallet.Ex.XRPL.Extensions;

public static class StringExtensions
{
    public static bool IsSuccessResult(this string result) => result == "tesSUCCESS";

    /// <summary>
    /// UTF-8 bytes of the text as upper-case hex.
    /// </summary>
    public static string ToHex(this string text) => Convert.ToHexString(Encoding.UTF8.GetBytes(text));

    public static bool IsHex(this string text) =>
        !string.IsNullOrEmpty(text) && text.Length % 2 == 0 && text.All(Uri.IsHexDigit);

    /// <summary>
    /// Hex to UTF-8 text.
    /// </summary>
    public static string FromHexString(this string hex) => Encoding.UTF8.GetString(Convert.FromHexString(hex));
}
