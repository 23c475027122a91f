/*
 * Per-page bit flags whose values are powers of two, so several can be combined with |; None is
 * zero.
 */
namespace ZenriTro.Application.Enums
{
    [Flags]
    public enum PageFlags
    {
        None = 0,
        HistoryIgnore = 1,
        NoNavigation = 2,
        NotAffectedByCheckInit = 4,
        Silent = 8,
        Authorized = 16,
        WalletRequired = 32,
    }
}
