/*
 * Models a DEX offer ledger object and, through Offer, an order book entry that adds a quality.
 * Flags uses OfferFlags from the transaction models, Expiration is read through
 * RippleDateTimeConverter, and TakerGets and TakerPays hold the two sides of the offer as Currency
 * values.
 */
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Transactions;

namespace Wallet.Ex.XRPL.Models.Ledger;

public class LOOffer : BaseLedgerEntry
{
    public string Account { get; set; }
    public string BookDirectory { get; set; }
    public string BookNode { get; set; }

    [JsonConverter(typeof(RippleDateTimeConverter))]
    public DateTime? Expiration { get; set; }

    public OfferFlags Flags { get; set; }
    public string OwnerNode { get; set; }
    public string PreviousTxnID { get; set; }
    public uint PreviousTxnLgrSeq { get; set; }
    public uint Sequence { get; set; }
    public Currency TakerGets { get; set; }
    public Currency TakerPays { get; set; }
}

/// <summary>
/// An order book entry (book_offers): an offer with its quality (TakerPays per TakerGets).
/// </summary>
public class Offer : LOOffer
{
    /// <summary>
    /// Nullable, so an entry without a quality field keeps null instead of 0.
    /// </summary>
    public decimal? Quality { get; set; }
}
