/*
 * Input for IWalletsService.AddAsync: the target folder, the way the key is supplied, the key
 * value or classic address, and optional algorithm, derivation path, description and tag.
 */
using ZenriTro.Domain.Enums;

namespace ZenriTro.Application.Commands.Wallets
{
    public sealed class AddWalletCommand
    {
        public int FolderId { get; set; }

        public AccountKeyType KeyType { get; set; }

        public string? KeyValue { get; set; } // mnemonic or family seed

        public string? ClassicAddress { get; set; } // address

        public string? Algorithm { get; set; }

        public string DerivationPath { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// The destination tag is held as a string here, not as a number.
        /// </summary>
        public string DestinationTag { get; set; }
    }
}
