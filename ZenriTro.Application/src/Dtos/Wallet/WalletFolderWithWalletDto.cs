/*
 * Folder with its wallets and an active-wallet flag; Wallets starts null and must be assigned.
 */
using System.Collections.Generic;

namespace ZenriTro.Application.Dtos.Wallet
{
    public class WalletFolderWithWalletDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool ContainActiveWallet { get; set; }
        public List<WalletDto> Wallets { get; set; } = null!;
    }
}
