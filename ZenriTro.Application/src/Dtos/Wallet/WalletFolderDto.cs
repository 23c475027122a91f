/*
 * Plain data holder for a wallet folder: a numeric id and a name.
 */
namespace ZenriTro.Application.Dtos.Wallet
{
    public class WalletFolderDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
