/*
 * QR scan modes; Default is an alias of Auto, and both equal zero.
 */
namespace ZenriTro.Application.Enums
{
    public enum QrCodeScanModes
    {
        Auto = 0,
        Default = Auto,
        Text = 1,
        Wallet = 2,
    }
}
