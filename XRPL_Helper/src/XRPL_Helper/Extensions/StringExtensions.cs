using Newtonsoft.Json;
using Wallet.Ex.XRPL.XrplHelpers.Currency;

namespace XRPL_Helper.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Readable currency name to the code used on the ledger (3 characters or 40 hex digits).
    /// </summary>
    public static string XrplCurrencyValidCode(this string name) => CurrencyCodes.ToCode(name);

    /// <summary>
    /// Ledger currency code to its readable name.
    /// </summary>
    public static string CurrencyReadableName(this string code) => CurrencyCodes.ToName(code);

    /// <summary>
    /// The first <paramref name="length"/> characters, followed by "..." when the text was longer.
    /// </summary>
    public static string GetShortString(this string text, int length) =>
        text == null || text.Length <= length ? text : text[..length] + "...";

    public static bool IsNotNullOrWhiteSpace(this string text) => !string.IsNullOrWhiteSpace(text);

    /// <summary>
    /// JSON text of the object, with the ledger's field names.
    /// </summary>
    public static string Serialize(this object value) => JsonConvert.SerializeObject(value);
}
