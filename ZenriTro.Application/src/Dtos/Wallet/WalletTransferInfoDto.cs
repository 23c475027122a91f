/*
 * Result of checking a transfer destination: validity and error text, the resolved classic
 * address, an optional destination tag, and an account-not-found flag.
 */
namespace ZenriTro.Application.Dtos.Wallet;

public sealed class WalletTransferInfoDto
{
    public bool IsValid { get; set; }
    public string ErrorMessage { get; set; }
    public string ClassicAddress { get; set; }
    public uint? DestinationTag { get; set; }
    public bool IsAccountNotFound { get; set; }
}
