/*
 * Models the currently selected wallet for display, together with counts of its ledger entries by
 * type. CurrentWalletDto is observable, so holders change its fields and then call
 * HasChangedAsync. Each EntryDto works out its label, navigation link and sort position from its
 * ledger entry type once, at construction; only Count can change afterwards, through SetCount.
 */
using Wallet.Ex.XRPL.Models.Enums;
using ZenriTro.Application.Constants;

namespace ZenriTro.Application.Dtos.Wallet
{
    public class CurrentWalletDto : ObservableModel<CurrentWalletDto>
    {
        public bool ShowBalance { get; set; }
        public string Name { get; set; }
        public string Address { get; set; }
        public string FolderName { get; set; }
        public decimal? Amount { get; set; }
        public decimal? LockedAmount { get; set; }
        public bool IsActive { get; set; }
        public bool IsReadOnly { get; set; }
        /// <summary>
        /// Marked non-null with null!, but nothing here assigns it; whoever builds the DTO must
        /// fill it before it is read.
        /// </summary>
        public Dictionary<LedgerEntryType, EntryDto> Items { get; set; } = null!;
    }

    /// <summary>
    /// Constructing with a type outside the listed cases throws ArgumentOutOfRangeException from
    /// GetLink, because property initializers run in declaration order and Link comes first.
    /// Example: (Offer, 3) gives Name "Offers", OrderNumber 2, Link PageUrls.OFFERS and Count 3.
    /// </summary>
    public sealed class EntryDto(LedgerEntryType type, int count)
    {
        public string Link { get; } = GetLink(type);
        public string Name { get; } = GetEntryName(type);
        public LedgerEntryType Type { get; } = type;

        public int Count { get; private set; } = count;
        public uint OrderNumber { get; } = GetOrderNumber(type);

        /// <summary>
        /// Returns the same instance, so an update can be chained or used inline, for example
        /// inside a dictionary assignment.
        /// </summary>
        public EntryDto SetCount(int count)
        {
            Count = count;
            return this;
        }

        /// <summary>
        /// Covers every type: unlisted types fall back to the enum name instead of throwing.
        /// </summary>
        public static string GetEntryName(LedgerEntryType type)
        {
            return type switch
            {
                LedgerEntryType.RippleState => "Trustlines",
                LedgerEntryType.Offer => "Offers",
                LedgerEntryType.Ticket => "Tickets",
                LedgerEntryType.Check => "Checks",
                LedgerEntryType.NFTokenOffer => "NFT`s Offers",
                LedgerEntryType.NFTokenPage => "NFT`s",
                LedgerEntryType.Escrow => "Escrow",
                LedgerEntryType.PayChannel => "Pay Channels",
                LedgerEntryType.SignerList => "Signer List",
                LedgerEntryType.AccountRoot => "Account Root",
                LedgerEntryType.Amendments => "Amendments",
                LedgerEntryType.DirectoryNode => "Directory Node",
                LedgerEntryType.FeeSettings => "Fee Settings",
                LedgerEntryType.LedgerHashes => "Ledger Hashes",
                LedgerEntryType.NegativeUNL => "Negative UNL",
                LedgerEntryType.DepositPreauth => "Deposit Preauth",
                LedgerEntryType.AMM => "AMM",
                _ => type.ToString()
            };
        }

        /// <summary>
        /// Gives the nine countable types positions 1 to 9 and the other listed types 0, so under
        /// ascending order those come first; unlisted types throw.
        /// </summary>
        private static uint GetOrderNumber(LedgerEntryType type)
        {
            return type switch
            {
                LedgerEntryType.RippleState => 1,
                LedgerEntryType.Offer => 2,
                LedgerEntryType.Ticket => 3,
                LedgerEntryType.Check => 4,
                LedgerEntryType.NFTokenOffer => 5,
                LedgerEntryType.NFTokenPage => 6,
                LedgerEntryType.Escrow => 7,
                LedgerEntryType.PayChannel => 8,
                LedgerEntryType.SignerList => 9,
                LedgerEntryType.AccountRoot => 0,
                LedgerEntryType.Amendments => 0,
                LedgerEntryType.DirectoryNode => 0,
                LedgerEntryType.FeeSettings => 0,
                LedgerEntryType.LedgerHashes => 0,
                LedgerEntryType.NegativeUNL => 0,
                LedgerEntryType.DepositPreauth => 0,
                LedgerEntryType.AMM => 0,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };
        }
        
        /// <summary>
        /// Only trustlines, offers and tickets map to a page; every other listed type returns null,
        /// meaning no link, and unlisted types throw.
        /// </summary>
        public static string GetLink(LedgerEntryType type)
        {
            return type switch
            {
                LedgerEntryType.RippleState => "/trustlines",
                LedgerEntryType.Offer => PageUrls.OFFERS,
                LedgerEntryType.Ticket => "/tickets",
                LedgerEntryType.Check => null,
                LedgerEntryType.NFTokenOffer => null,
                LedgerEntryType.NFTokenPage => null,
                LedgerEntryType.Escrow => null,
                LedgerEntryType.PayChannel => null,
                LedgerEntryType.SignerList => null,
                LedgerEntryType.AccountRoot => null,
                LedgerEntryType.Amendments => null,
                LedgerEntryType.DirectoryNode => null,
                LedgerEntryType.FeeSettings => null,
                LedgerEntryType.LedgerHashes => null,
                LedgerEntryType.NegativeUNL => null,
                LedgerEntryType.DepositPreauth => null,
                LedgerEntryType.AMM => null,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null)
            };
        }
    }
}
