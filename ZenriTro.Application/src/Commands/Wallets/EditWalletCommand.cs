/*
 * Input for IWalletsService.UpdateAsync; Id selects the wallet, and the other fields carry its
 * folder, derivation path, description and tag.
 */
namespace ZenriTro.Application.Commands.Wallets
{
    public sealed class EditWalletCommand
    {
        public int Id { get; set; }

        public int FolderId { get; set; }

        public string DerivationPath { get; set; }

        public string Description { get; set; }

        public string DestinationTag { get; set; }
    }
}
