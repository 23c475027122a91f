/*
 * Brief wallet summary for display: account, description and icon strings.
 */
namespace ZenriTro.Application.Dtos.Wallet
{
    public sealed class WalletShortInfoDto
    {
        public string Account { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
    }
}
