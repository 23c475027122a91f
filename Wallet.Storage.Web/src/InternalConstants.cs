/*
 * Holds the base path that both storage interop classes put in front of their JavaScript module
 * file names.
 */
namespace Wallet.Storage.Web;

internal static class InternalConstants
{
    public static string JsInteropLocation = "./_content/Wallet.Storage.Web";
}
