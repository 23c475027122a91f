/*
 * Transaction classes built to be signed and submitted. Each constructor fixes TransactionType, so
 * the type always matches the class. Null properties, flags included, are left out of the JSON
 * through the base class's item null handling.
 */
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Enums;

namespace Wallet.Ex.XRPL.Models.Transactions;

public class Payment : TransactionCommon, IPayment
{
    public Payment() : base(TransactionType.Payment) { }

    public Currency Amount { get; set; }
    public string Destination { get; set; }
    public uint? DestinationTag { get; set; }
    public Currency SendMax { get; set; }
}

public class TrustSet : TransactionCommon
{
    public TrustSet() : base(TransactionType.TrustSet) { }

    public TrustSetFlags? Flags { get; set; }
    public Currency LimitAmount { get; set; }
}

public class TicketCreate : TransactionCommon
{
    public TicketCreate() : base(TransactionType.TicketCreate) { }

    public uint TicketCount { get; set; }
}

public class AccountSet : TransactionCommon
{
    public AccountSet() : base(TransactionType.AccountSet) { }
}

public class OfferCreate : TransactionCommon
{
    public OfferCreate() : base(TransactionType.OfferCreate) { }

    [JsonConverter(typeof(RippleDateTimeConverter))]
    public DateTime? Expiration { get; set; }

    /// <summary>
    /// Example: TfSell | TfImmediateOrCancel is 0x00080000 | 0x00020000, which is 0x000A0000; null
    /// leaves the Flags field out entirely.
    /// </summary>
    public OfferCreateFlags? Flags { get; set; }
    public uint? OfferSequence { get; set; }
    public Currency TakerGets { get; set; }
    public Currency TakerPays { get; set; }
}

public class OfferCancel : TransactionCommon
{
    public OfferCancel() : base(TransactionType.OfferCancel) { }

    /// <summary>
    /// Non-nullable, so it is always written, as 0 if never set.
    /// </summary>
    public uint OfferSequence { get; set; }
}
