/*
 * Names the styles a caller can pick for a generated QR code.
 */
namespace Wallet.Images.Ex.Enums
{
    public enum QrStyle
    {
        Transparent,
        WithBorder,
        FilledBorder,
        Round
    }
}
