/*
 * Produces an asterisk mask, using length when given, else the value's length.
 */
namespace Wallet.UI.App.Helpers
{
    public static class HtmlHelpers
    {
        public static object HideText(string value, int? length)
        {
            return new string('*', length.HasValue ? length.Value : value.Length);
        }
    }
}
