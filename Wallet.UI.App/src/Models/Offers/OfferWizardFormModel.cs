/*
 * Holds the state of an offer form: Volume is the amount given, Total the amount received, and
 * Price links the two, with a currency and an issuer transfer fee on each side. Each of SetVolume,
 * SetTotal and SetPrice derives the other amount, rounds each side to its own precision, then
 * calls Recalculate. Recalculate rebuilds the TraderCalculator, the spend/receive summary, the fee
 * strings and the inverse-price text. SelectOffer must run first, because it sets buy/sell mode,
 * titles and, when editing, every value from an existing offer. Changes to the shared trustline
 * list refresh the available balances and recalculate.
 */
using System.Globalization;
using System.Runtime.CompilerServices;
using ZenriTro.Application.Commands.Transactions;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Trustline;
using Wallet.Ex.XRPL.Extensions;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Ex.XRPL.Trades;
using Wallet.UI.Components.Label;

namespace Wallet.UI.App.Models.Offers;

public sealed class OfferWizardFormModel
{
    /// <summary>
    /// Static, so all instances share it. It is the invariant culture with a space as the group
    /// separator, and each constructor run sets that separator again.
    /// </summary>
    private static readonly CultureInfo ciClone = (CultureInfo)CultureInfo.InvariantCulture.Clone();

    public OfferWizardFormModel(TrustlineListDto<XrpCurrencyDto> trustlines)
    {
        ciClone.NumberFormat.NumberGroupSeparator = " ";
        Trustlines = trustlines;
        // The callback runs synchronously, so it returns an already-completed task.
        Trustlines.Attach(_ =>
        {
            TrustlinesChanged();
            return Task.CompletedTask;
        });
    }

    #region Properties
    public string? TakerGetsCurrency { get; private set; }

    public decimal? Volume { get; private set; }

    public decimal? TakerGetsAvailable { get; private set; }

    public decimal? Price { get; private set; }

    public string? TotalSubText { get; private set; }

    public string? TakerGetsSubText { get; private set; }

    public string? TakerPaysCurrency { get; private set; }

    public decimal? Total { get; private set; }

    public decimal? TakerPaysAvailable { get; private set; }

    public TrustlineListDto<XrpCurrencyDto> Trustlines { get; private set; }

    public string Title { get; private set; }

    public string SaveButtonTitle { get; private set; }

    public bool IsSellOffer { get; private set; }

    public string Tag => !IsSellOffer ? "Buy" : "Sell";

    public LabelTypes TagType => !IsSellOffer ? LabelTypes.Primary : LabelTypes.Negative;

    public XrpCurrencyDto? OrderTakerGetsCurrency { get; private set; }

    public XrpCurrencyDto? OrderTakerPaysCurrency { get; private set; }
    #endregion

    #region Fee TakerPays.Currency
    public decimal TakerPaysFeeValue { get; private set; }

    public decimal TakerPaysFeePercent { get; private set; }

    public bool TakerPaysHasFee { get; private set; }
    #endregion

    #region Fee TakerGets.Currency
    public decimal TakerGetsFeeValue { get; private set; }
    
    public decimal TakerGetsFeePercent { get; private set; }
    
    public bool TakerGetsHasFee { get; private set; }
    #endregion


    public TraderCalculator Trade { get; private set; }

    public string? ToReceiveValue { get; private set; }

    public string? ToSpendValue { get; private set; }

    public string? TakerPaysFeeHeader { get; private set; }

    public string? TakerPaysFeeTextValue { get; private set; }

    public string? TakerGetsFeeHeader { get; private set; }

    public string? TakerGetsFeeTextValue { get; private set; }

    /// <summary>
    /// Set when the gets-side currency has a non-empty issuer. Its negation is passed as the flag
    /// to RoundTokenAmount and TraderCalculator, so an issuer-less currency is rounded differently
    /// from an issued one.
    /// </summary>
    private bool _isGetHasIssuer;

    private bool _isPayHasIssuer;

    #region Public Methods

    /// <summary>
    /// Changes the currency object, issuer flag and raw fee but not the TakerGetsCurrency key.
    /// Recalculate therefore stays inactive until the keys have been set by SelectOffer.
    /// </summary>
    public void SetVolumeCurrency(XrpCurrencyDto currency,uint? fee)
    {
        OrderTakerGetsCurrency = currency;
        _isGetHasIssuer = currency.Issuer != null && !string.IsNullOrEmpty(currency.Issuer);
        _takerGetsFee = fee;
        Recalculate();
    }

    public void SetTotalCurrency(XrpCurrencyDto currency, uint? fee)
    {
        OrderTakerPaysCurrency = currency;
        _isPayHasIssuer = currency.Issuer != null && !string.IsNullOrEmpty(currency.Issuer);
        _takerPaysFee = fee;
        Recalculate();
    }

    public void SetVolume(decimal? volume)
    {
        // Volume and Total are each rounded to the precision of their own side. A null input gives
        // a null Total, because the nullable multiplication yields null; so does a zero price.
        Volume = volume.RoundTokenAmount(!_isGetHasIssuer);

        // A sell's price is pays per gets and a buy's is gets per pays (see SelectOffer).
        var total = IsSellOffer ? Volume * Price : Volume / (Price != 0 ? Price : null);

        // Example: on a sell, Volume 10 at Price 0.5 gives Total 5. On a buy, Volume 10 at Price 2
        // gives Total 5.
        Total = total.RoundTokenAmount(!_isPayHasIssuer);
        Recalculate();
    }

    /// <summary>
    /// Price is stored unrounded. A sell keeps Volume and derives Total, and a buy keeps Total and
    /// derives Volume. Example: a buy with Total 5 and price 2 gives Volume 10.
    /// </summary>
    public void SetPrice(decimal? price)
    {
        Price = price;

        if (IsSellOffer)
        {
            var total = Volume * Price;
            Total = total.RoundTokenAmount(!_isPayHasIssuer);
        }
        else
        {
            var volume = Total * price;
            Volume = volume.RoundTokenAmount(!_isGetHasIssuer);
        }

        Recalculate();
    }

    /// <summary>
    /// Inverse of SetVolume. Example: a sell with Total 5 at Price 0.5 gives Volume 10. A zero or
    /// null price makes Volume null.
    /// </summary>
    public void SetTotal(decimal? total)
    {
        Total = total.RoundTokenAmount(!_isPayHasIssuer);

        var volume = IsSellOffer ? Total / (Price != 0 ? Price : null) : Total * Price;
        Volume = volume.RoundTokenAmount(!_isGetHasIssuer);

        Recalculate();
    }

    /// <summary>
    /// Clear runs first so no value from an earlier offer carries over. A null item means create
    /// mode and defaults to a sell.
    /// </summary>
    public void SelectOffer(OfferItemModel? item, uint? volumeFee, uint? totalFee)
    {
        Clear();

        IsEditMode = item != null;
        IsSellOffer = item?.IsSellOffer ?? true;

        _takerGetsFee = volumeFee;
        _takerPaysFee = totalFee;
        // Identifies the offer being edited, and both command builders use it.
        _sequence = item?.Sequence;

        if (IsEditMode)
        {
            Title = "Edit order";
            SaveButtonTitle = "Save";

            Volume = item.TakerGets.Balance;
            Total = item.TakerPays.Balance;
            OrderTakerGetsCurrency = item.TakerGets;
            OrderTakerPaysCurrency = item.TakerPays;
            _isGetHasIssuer = item.TakerGets.Issuer != null && !string.IsNullOrEmpty(item.TakerGets.Issuer);
            _isPayHasIssuer = item.TakerPays.Issuer != null && !string.IsNullOrEmpty(item.TakerPays.Issuer);

            // These calls write Name and Icon onto the item's own currency objects, which were
            // just assigned to OrderTakerGetsCurrency and OrderTakerPaysCurrency. They also set
            // the keys and the fee percents.
            SetTakerGetsBaseData(item.TakerGets.Key, item.TakerGets.Name, item.TakerGets.Icon, volumeFee);
            SetTakerPaysBaseData(item.TakerPays.Key, item.TakerPays.Name, item.TakerPays.Icon, totalFee);
            // Must follow the base-data calls, because the lookups match on the keys they set. A
            // matching trustline entry replaces the item's currency object and supplies the
            // available balance.
            RefreshTakerGetsAmount();
            RefreshTakerPaysAmount();
            
            // Example: a sell giving 10 for 5 yields Price 0.5. A buy giving 10 for 5 yields Price
            // 2.
            Price = IsSellOffer
                ? item.TakerPays.Balance / item.TakerGets.Balance 
                : item.TakerGets.Balance / item.TakerPays.Balance;
            Recalculate();
        }
        else
        {
            Title = "Create new order";
            SaveButtonTitle = "Create order";
        }
    }

    /// <summary>
    /// Throws outside edit mode.
    /// </summary>
    public TransactionOfferCancelCommand BuildCancelCommand()
    {
        if (!IsEditMode)
            throw new InvalidOperationException();

        return new TransactionOfferCancelCommand
        {
            OfferSequence = _sequence!.Value
        };
    }

    /// <summary>
    /// Throws if either amount is null. The tfSell flag is set only for a sell. OfferSequence
    /// carries the edited offer's sequence in edit mode and is null otherwise.
    /// </summary>
    public TransactionOfferSetCommand BuildEditOfferCommand()
    {
        if (Volume == null || Total == null)
        {
            throw new InvalidOperationException("");
        }
        
        return new TransactionOfferSetCommand
        {
            TokenGet = new XrpCurrencyDto
            {
                Issuer = OrderTakerGetsCurrency.Issuer,
                CurrencyCode = OrderTakerGetsCurrency.CurrencyCode,
                Balance = Volume.Value
            },
            TokenPay = new XrpCurrencyDto
            {
                Issuer = OrderTakerPaysCurrency.Issuer,
                CurrencyCode = OrderTakerPaysCurrency.CurrencyCode,
                Balance = Total.Value
            },
            Flags = IsSellOffer ? OfferCreateFlags.TfSell : null,
            Expiration = null,
            OfferSequence = _sequence
        };
    }

    /// <summary>
    /// Leaves mode, currency objects, issuer flags, available balances, Trade and the spend/receive
    /// strings untouched.
    /// </summary>
    public void Clear()
    {
        TakerGetsCurrency = null;
        Volume = null;
        Price = null;

        TakerPaysCurrency = null;
        Total = null;

        TakerPaysFeePercent = 0m;
        TakerPaysFeeValue = 0m;

        TakerGetsFeePercent = 0m;
        TakerGetsFeeValue = 0m;

        TakerGetsSubText = null;
        TotalSubText = null;

        TakerPaysHasFee = false;
        TakerGetsHasFee = false;

        TakerPaysFeeHeader = null;
        TakerPaysFeeTextValue = null;
        TakerGetsFeeHeader = null;
        TakerGetsFeeTextValue = null;
        _sequence = null;
    }

    public bool IsEditMode { get; private set; }

    /// <summary>
    /// Null gives null. Null digits uses "N" with the invariant default of two decimals. Example:
    /// 1234.5 with the default 15 digits gives "1 234.500000000000000".
    /// </summary>
    public static string ToZeroSeparatedFormat(decimal? value, uint? digits = 15)
    {
        if (value == null)
        {
            return null;
        }

        if (digits == null)
        {
            return value.Value.ToString("N", ciClone);
        }

        return value.Value.ToString($"N{digits}", ciClone);
    }
    #endregion

    #region Private Methods

    private void RefreshTakerGetsAmount()
    {
        if (Trustlines?.Items == null)
        {
            return;
        }
        
        var takerGets = Trustlines.Items.FirstOrDefault(x => x.Key == TakerGetsCurrency);
        if (takerGets is not null)
        {
            OrderTakerGetsCurrency = takerGets;
            TakerGetsAvailable = takerGets.Balance;
            // Only the gets side produces an "Available" sub-text. The pays side records just the
            // balance.
            TakerGetsSubText = $"Available {takerGets.BalanceStr}";
        }
    }

    private void RefreshTakerPaysAmount()
    {
        if (Trustlines?.Items == null)
        {
            return;
        }

        var takerPays = Trustlines.Items.FirstOrDefault(x => x.Key == TakerPaysCurrency);
        if (takerPays is not null)
        {
            OrderTakerPaysCurrency = takerPays;
            TakerPaysAvailable = takerPays.Balance;
        }
    }

    private void TrustlinesChanged()
    {
        RefreshTakerGetsAmount();
        RefreshTakerPaysAmount();
        Recalculate();
    }

    /// <summary>
    /// Returns early until both currency keys are set.
    /// </summary>
    private void Recalculate()
    {
        if (TakerGetsCurrency == null || TakerPaysCurrency == null)
        {
            return;
        }

        if (IsSellOffer)
        {
            // The driving side's amount is passed with the counter amount that SetVolume, SetTotal,
            // SetPrice or SelectOffer worked out, so a typed field keeps what was typed and the
            // lines below show what Save sends.
            Trade = new TraderCalculator(Volume, Total, Price, !_isGetHasIssuer, !_isPayHasIssuer);
            ToSpendValue = Trade.Volume.ToString("0.################", CultureInfo.InvariantCulture) + " " + OrderTakerGetsCurrency.Name;
            ToReceiveValue = Trade.Amount.ToString("0.################", CultureInfo.InvariantCulture) + " " + OrderTakerPaysCurrency.Name;
        }
        else
        {
            // A buy swaps the amount order and rounding flags, so the calculator's first amount is
            // Total. GetValues undoes this swap.
            Trade = new TraderCalculator(Total, Volume, Price, !_isPayHasIssuer, !_isGetHasIssuer);
            ToSpendValue = Trade.Amount.ToString("0.################", CultureInfo.InvariantCulture) + " " + OrderTakerGetsCurrency.Name;
            ToReceiveValue = Trade.Volume.ToString("0.################", CultureInfo.InvariantCulture) + " " + OrderTakerPaysCurrency.Name;
        }

        // The fee is a percent of the pays-side Total, and of Volume in the next block. When the
        // flag is false, the zero values from Clear remain.
        if (TakerPaysHasFee)
        {
            TakerPaysFeeValue = TransferFeeExtensions.CalculateFeeAmountByPercent(TakerPaysFeePercent, Total);
            TakerPaysFeeHeader = $"{OrderTakerPaysCurrency.Name} issuer fee";
            TakerPaysFeeTextValue = $"{TakerPaysFeeValue} {OrderTakerPaysCurrency.Name} ({TakerPaysFeePercent}%)";
        }

        if (TakerGetsHasFee)
        {
            TakerGetsFeeValue = TransferFeeExtensions.CalculateFeeAmountByPercent(TakerGetsFeePercent, Volume);
            TakerGetsFeeHeader = $"{OrderTakerGetsCurrency.Name} issuer fee";
            TakerGetsFeeTextValue = $"{TakerGetsFeeValue} {OrderTakerGetsCurrency.Name} ({TakerGetsFeePercent}%)";
        }

        // Shows the inverse price, rounded to the precision of the side it is expressed in.
        // Example: a sell at 0.5 shows "1 pays-currency = 2 gets-currency". A null or non-positive
        // price leaves the previous text.
        if (Price is {} p && p > 0)
        {
            var inv = 1m / p;
            inv = IsSellOffer ? inv.RoundTokenAmount(!_isGetHasIssuer) : inv.RoundTokenAmount(!_isPayHasIssuer);
            
            TotalSubText = IsSellOffer
                ? $"1 {OrderTakerPaysCurrency.Name} = {inv} {OrderTakerGetsCurrency.Name}"
                : $"1 {OrderTakerGetsCurrency.Name} = {inv} {OrderTakerPaysCurrency.Name}";
        }
    }

    private void SetTakerGetsBaseData(string currency, string currencyName, string icon, uint? fee)
    {
        OrderTakerGetsCurrency.Name = currencyName;
        TakerGetsCurrency = currency;
        OrderTakerGetsCurrency.Icon = icon;

        // The raw fee is converted to a percent, and a fee is shown only when that percent is
        // positive.
        TakerGetsFeePercent = fee.GetTransferFeePercent();
        TakerGetsHasFee = TakerGetsFeePercent > 0;
    }

    private void SetTakerPaysBaseData(string currency, string currencyName, string icon, uint? fee)
    {
        OrderTakerPaysCurrency.Name = currencyName;
        OrderTakerPaysCurrency.Icon = icon;
        TakerPaysCurrency = currency;

        TakerPaysFeePercent = fee.GetTransferFeePercent();
        TakerPaysHasFee = TakerPaysFeePercent > 0;
    }
    #endregion

    /// <summary>
    /// Maps the calculator's amounts back to (gets, pays) for either mode. Trade must already
    /// exist, which needs Recalculate to have passed its early return.
    /// </summary>
    public (decimal Volume, decimal Total) GetValues()
    {
        return IsSellOffer
            ? (Trade.Volume, Trade.Amount)
            : (Trade.Amount, Trade.Volume);
    }

    private uint? _takerGetsFee;
    private uint? _takerPaysFee;
    /// <summary>
    /// Null in create mode and after Clear.
    /// </summary>
    private uint? _sequence;
}
