/*
 * Confirmation kind; its name becomes the ?type query value built by PageUrls.
 */
namespace ZenriTro.Application.Enums
{
    public enum TransactionConfirmTypes
    {
        Xrp = 0,
        WC = 1,
    }
}
