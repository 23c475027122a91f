/*
 * Reads ledger metadata nodes to classify offer changes and to compute how balances and offer
 * amounts moved between a node's previous and final states. NodeInfo<T> wraps a raw node and
 * exposes its Final, New and Previous entries as a concrete ledger entry type. The CalculateDelta
 * overloads and CalculateOfferChanging read those typed entries. The untyped CalculateDelta
 * instead parses the raw PreviousFields and FinalFields balances through ParseBalance.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Transactions;

namespace XRPL_Helper.Extensions;

/// <summary>
/// Typed view over a raw node. Each property casts with `as`, so an entry of a different type, or a
/// null Info, yields null instead of throwing.
/// </summary>
public class NodeInfo<T> where T:BaseLedgerEntry
{
    public NodeInfo(Wallet.Ex.XRPL.Models.Transactions.NodeInfo info)
    {
        Info = info;
    }

    public Wallet.Ex.XRPL.Models.Transactions.NodeInfo Info { get; }
    public T? Final => Info?.Final as T;
    public T? New => Info?.New as T;
    public T? Previous => Info?.Previous as T;
}

public static class NodeExtensions
{
    /// <summary>
    /// Created and modified nodes map directly to a status. A deleted node counts as Filled only
    /// when its PreviousFields contain a TakerPays key, meaning the amount changed before removal;
    /// otherwise it counts as Cancelled. Any other enum value throws.
    /// </summary>
    public static OfferStatusEnum OrderStatus(this NodeStatusEnum node, Wallet.Ex.XRPL.Models.Transactions.NodeInfo DeletedNode)
    {
        switch (node)
        {
            case NodeStatusEnum.CreatedNode:
                return OfferStatusEnum.Created;
            case NodeStatusEnum.ModifiedNode:
                return OfferStatusEnum.Partially_filled;
            case NodeStatusEnum.DeletedNode:
                return DeletedNode.PreviousFields != null && DeletedNode.PreviousFields.ContainsKey("TakerPays")
                    ? OfferStatusEnum.Filled
                    : OfferStatusEnum.Cancelled;
            default:
                throw new ArgumentOutOfRangeException(nameof(node), node, null);
        }
    }

    /// <summary>
    /// Same mapping as OrderStatus, but it checks the typed Previous entry's TakerPays instead of a
    /// raw PreviousFields key.
    /// </summary>
    public static OfferStatusEnum OfferStatus(this NodeStatusEnum node, NodeInfo<LOOffer> DeletedNode)
    {
        switch (node)
        {
            case NodeStatusEnum.CreatedNode:
                return OfferStatusEnum.Created;
            case NodeStatusEnum.ModifiedNode:
                return OfferStatusEnum.Partially_filled;
            case NodeStatusEnum.DeletedNode:
                return DeletedNode.Previous != null && DeletedNode.Previous.TakerPays != null
                    ? OfferStatusEnum.Filled
                    : OfferStatusEnum.Cancelled;
            default:
                throw new ArgumentOutOfRangeException(nameof(node), node, null);
        }
    }

    /// <summary>
    /// Returns null unless Final and Previous exist and PreviousFields holds a Balance. The result
    /// is final minus previous, so a balance going from 100 to 75 gives -25. Currency code and
    /// issuer come from the final balance.
    /// </summary>
    public static Currency? CalculateDelta(this Wallet.Ex.XRPL.Models.Transactions.NodeInfo info)
    {
        if (info.Final == null || info.Previous == null) return null;
        if (!info.PreviousFields.ContainsKey("Balance")) return null;
        Currency PreviuousBalance = ParseBalance(info.PreviousFields.Balance);
        Currency FinalBalance =  ParseBalance(info.FinalFields.Balance);
        var FinalNumberBalance = FinalBalance.ValueAsNumber ;
        var PreviuousNumberBalance = PreviuousBalance.ValueAsNumber;
        return new Currency()
        {
            CurrencyCode = FinalBalance.CurrencyCode,
            Issuer = FinalBalance.Issuer,
            ValueAsNumber = FinalNumberBalance - PreviuousNumberBalance,
        };
    }

    /// <summary>
    /// A newly created line reports its whole balance as the delta. For modified lines, absolute
    /// values are compared, so the sign of the stored balance does not matter: previous -50 and
    /// final -30 give 30 - 50 = -20.
    /// </summary>
    public static Currency CalculateDelta(this NodeInfo<LORippleState> info)
    {
        if (info.New != null)
        {
            return new Currency()
            {
                CurrencyCode = info.New.Balance!.CurrencyCode,
                Issuer = info.New.GetIssuer(),
                ValueAsNumber = Math.Abs(info.New.Balance.ValueAsNumber!)
            };
        }
        // Null here means there is no comparable before and after balance.
        if (info.Final?.Balance == null || info.Previous?.Balance == null) return null;
        var PreviuousBalance = info.Previous.Balance;
        var FinalBalance = info.Final.Balance;
        var FinalNumberBalance = Math.Abs(FinalBalance.ValueAsNumber);
        var PreviuousNumberBalance = Math.Abs(PreviuousBalance.ValueAsNumber);
        return new Currency()
        {
            CurrencyCode = FinalBalance.CurrencyCode,
            Issuer = info.Final.GetIssuer(),
            ValueAsNumber = FinalNumberBalance - PreviuousNumberBalance,
        };
    }

    /// <summary>
    /// Account root delta. It needs both states, and a missing previous balance gives a zero delta
    /// carrying the final balance's currency and issuer.
    /// </summary>
    public static Currency CalculateDelta(this NodeInfo<LOAccountRoot> info)
    {
        if (info.Final == null || info.Previous == null) return null;
        var PreviuousBalance = info.Previous.Balance;
        var FinalBalance = info.Final.Balance;
        if (PreviuousBalance == null) return new Currency()
        {
            CurrencyCode = FinalBalance.CurrencyCode,
            Issuer = FinalBalance.Issuer,
            ValueAsNumber = decimal.Zero,
        };
        var FinalNumberBalance = FinalBalance.ValueAsNumber;
        var PreviuousNumberBalance = PreviuousBalance.ValueAsNumber;
        return new Currency()
        {
            CurrencyCode = FinalBalance.CurrencyCode,
            Issuer = FinalBalance.Issuer,
            ValueAsNumber = FinalNumberBalance - PreviuousNumberBalance,
        };    
    }
    /// <summary>
    /// Builds an Offer whose TakerGets and TakerPays hold final minus previous per side. An offer
    /// consumed from 10 to 4 gives -6. Sequence and Account are copied from the final state.
    /// </summary>
    public static Offer? CalculateOfferChanging(this NodeInfo<LOOffer> info)
    {
        if (info.Final == null || info.Previous == null) return null;
        
        var Previous_TakerGets = info.Previous.TakerGets!;
        var Previous_TakerPays = info.Previous.TakerPays!;
        var Final_TakerGets = info.Final.TakerGets!;
        var Final_TakerPays = info.Final.TakerPays!;
        var DeltaTakerGets = new Currency()
        {
            CurrencyCode = Final_TakerGets.CurrencyCode,
            Issuer = Final_TakerGets.Issuer,
            ValueAsNumber = Final_TakerGets.ValueAsNumber - Previous_TakerGets.ValueAsNumber,
        };
        
        var DeltaTakerPays = new Currency()
        {
            CurrencyCode = Final_TakerPays.CurrencyCode,
            Issuer = Final_TakerPays.Issuer,
            ValueAsNumber = Final_TakerPays.ValueAsNumber - Previous_TakerPays.ValueAsNumber,
        };

        return new Offer()
        {
            TakerGets = DeltaTakerGets,
            TakerPays = DeltaTakerPays,
            Sequence = info.Final.Sequence,
            Account = info.Final.Account
        };
    }

    /// <summary>
    /// A balance whose text parses as a number becomes a Currency with only Value set. Any other
    /// non-null text is deserialized as a JSON Currency object. Null input returns null.
    /// </summary>
    private static Currency? ParseBalance(object Balance)
    {
        if (Balance == null) return null;
        // The invariant culture keeps "1.5" parsing the same on every machine locale.
        if (!double.TryParse($"{Balance}", NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var _))
            return JsonConvert.DeserializeObject<Currency?>($"{Balance}");
        return new Currency()
        {
            Value = Balance.ToString()
        };
    }
}
