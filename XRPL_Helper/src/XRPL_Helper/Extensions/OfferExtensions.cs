using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Transactions;

namespace XRPL_Helper.Extensions;

public static class OfferExtensions
{
    /// <summary>
    /// The offer an OfferCreate asks to place, as the ledger object it would become.
    /// </summary>
    public static LOOffer GetLOOffer(this OfferCreateResponse tx) => new()
    {
        LedgerEntryType = LedgerEntryType.Offer,
        Account = tx.Account,
        Sequence = tx.TicketSequence ?? tx.Sequence ?? 0,
        TakerGets = tx.TakerGets,
        TakerPays = tx.TakerPays,
        Expiration = tx.Expiration,
        Flags = tx.Flags.HasValue && tx.Flags.Value.HasFlag(OfferCreateFlags.TfSell) ? OfferFlags.lsfSell : 0,
        PreviousTxnID = tx.Hash
    };
}
