/*
 * Checks the XRPL amount helpers: Currency's XRP and token forms and their JSON shapes, currency
 * code conversion, transfer fee math, token rounding, the row checksum, offer rates, collection
 * sorting and the trade calculator. A Currency without a currency code counts as XRP, and its
 * Value holds drops, each one millionth of an XRP.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Extensions;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Trades;
using XRPL_Helper.Extensions;
using XRPL_Helper.Extensions.Collections;

namespace Wallet.Tests.Xrpl;

public class AmountTests
{
    private const string Issuer = "rIssuerIIIIIIIIIIIIIIIIIIIIIIIIII";

    [Fact]
    public void Currency_XrpIsDropsAndTheDefault()
    {
        // 2000000 drops are 2 XRP, and GetValue gives the XRP figure for an XRP amount.
        var reserve = new Currency { Value = "2000000" };
        Assert.True(reserve.IsXrp());
        Assert.Equal(2m, reserve.ValueAsXrp);
        Assert.Equal(2m, reserve.GetValue());
        Assert.Equal("XRP", reserve.CurrencyValidName);

        // Setting ValueAsXrp writes back drops: 0.000012 times 1,000,000 is 12.
        var fee = new Currency { ValueAsXrp = 0.000012m };
        Assert.Equal("12", fee.Value);
        Assert.Equal(12m, fee.ValueAsNumber);
    }

    [Fact]
    public void Currency_TokenHasNoXrpValue()
    {
        // Value may use exponent notation: 1e3 reads as 1000, and a token has no XRP value.
        var usd = new Currency { CurrencyCode = "USD", Issuer = Issuer, Value = "1e3" };
        Assert.False(usd.IsXrp());
        Assert.Null(usd.ValueAsXrp);
        Assert.Equal(1000m, usd.GetValue());
        Assert.Equal("USD", usd.CurrencyValidName);
    }

    [Fact]
    public void Currency_ReadsAndWritesBothWireForms()
    {
        // XRP travels as a bare JSON string of drops and is written back in the same form.
        var xrp = JsonConvert.DeserializeObject<Currency>("\"25000000\"")!;
        Assert.True(xrp.IsXrp());
        Assert.Equal(25m, xrp.ValueAsXrp);
        Assert.Equal("\"25000000\"", JsonConvert.SerializeObject(xrp));

        // A token is an object with currency, issuer and value. Its 40-character hex code shows as
        // the readable name asserted below, and the JSON is written back character for character.
        var json = $"{{\"currency\":\"534F4C4F00000000000000000000000000000000\",\"issuer\":\"{Issuer}\",\"value\":\"-12.5\"}}";
        var token = JsonConvert.DeserializeObject<Currency>(json)!;
        Assert.Equal(-12.5m, token.ValueAsNumber);
        Assert.Equal("SOLO", token.CurrencyValidName);
        Assert.Equal(Issuer, token.Issuer);
        Assert.Equal(json, JsonConvert.SerializeObject(token));
    }

    [Theory]
    [InlineData("USD", "USD")]
    [InlineData("SOLO", "534F4C4F00000000000000000000000000000000")]
    [InlineData("0107BA2ED1B7C4872145E16525AADDB66A2D78EF", "0107BA2ED1B7C4872145E16525AADDB66A2D78EF")]
    public void CurrencyCode_NameToCodeAndBack(string name, string code)
    {
        // Three-letter codes stay as they are and longer names become 40-character hex codes. The
        // last row is a hex code that stays as given in both directions.
        Assert.Equal(code, name.XrplCurrencyValidCode());
        Assert.Equal(name, code.CurrencyReadableName());
    }

    [Fact]
    public void TransferFee_PercentAndAmount()
    {
        // A transfer rate of 1,002,000,000 is 0.2 percent over the 1,000,000,000 base, and null
        // means no fee.
        Assert.Equal(0.2m, TransferFeeExtensions.GetTransferFeePercent(1_002_000_000));
        Assert.Equal(0m, ((uint?)null).GetTransferFeePercent());
        // 1,005,000,000 is 0.5 percent, so the fee on 100 is 0.5.
        Assert.Equal(0.5m, TransferFeeExtensions.CalculateFeeAmount(1_005_000_000, 100m));
        Assert.Equal(0m, TransferFeeExtensions.CalculateFeeAmountByPercent(1m, null));
    }

    [Fact]
    public void RoundTokenAmount_CutsToLedgerPrecision()
    {
        // With true the value is cut to six decimals, so 1.2345679 becomes 1.234567, not 1.234568.
        // Without it, 15 significant digits remain: the sixteenth digit, 9, is dropped with no
        // rounding up.
        Assert.Equal(1.234567m, 1.2345679m.RoundTokenAmount(true));
        Assert.Equal(1234.56789012345m, 1234.567890123459m.RoundTokenAmount());
        Assert.Equal(-0.1m, (-0.1m).RoundTokenAmount());
        Assert.Null(((decimal?)null).RoundTokenAmount());
    }

    [Theory]
    [InlineData(0, "123456", true)]
    [InlineData(1, "123450", true)]
    [InlineData(1, "123456", false)]
    [InlineData(0, "12345", false)]
    public void CheckXummSum_RowChecksum(int row, string digits, bool valid)
    {
        // Row 0 accepts 123456 and row 1 accepts 123450 but rejects 123456, so the row decides
        // which digits are valid; five digits fail.
        Assert.Equal(valid, row.CheckXummSum(digits));
    }

    [Fact]
    public void OfferRate_TokenForTokenIsGetsPerPays()
    {
        var offer = new LOOffer
        {
            TakerGets = new Currency { CurrencyCode = "EUR", Issuer = Issuer, Value = "50" },
            TakerPays = new Currency { CurrencyCode = "USD", Issuer = Issuer, Value = "100" }
        };
        // The rate is TakerGets over TakerPays: 50 / 100 = 0.5.
        Assert.Equal(0.5m, offer.GetOfferRate());
    }

    [Fact]
    public void SortableCollection_SortsRepeatedValues()
    {
        // Duplicate values must survive sorting in both directions.
        var numbers = new SortableObservableCollection<int>(new[] { 3, 1, 2, 1 }, null);

        numbers.Sort(n => n, ListSortDirection.Ascending);
        Assert.Equal(new[] { 1, 1, 2, 3 }, numbers);
        numbers.Sort(n => n, ListSortDirection.Descending);
        Assert.Equal(new[] { 3, 2, 1, 1 }, numbers);
    }

    [Fact]
    public void TraderCalculator_CounterAmountRoundedPerSide()
    {
        var toXrp = new TraderCalculator(3m, null, 0.1234567891m, false, true);
        Assert.Equal(3m, toXrp.Volume);
        // 3 × 0.1234567891 = 0.3703703673, which cut to five decimals gives 0.37037.
        Assert.Equal(0.37037m, toXrp.Amount);

        // With no volume and no price, both results come back as 0 rather than null.
        var noPrice = new TraderCalculator(null, null, null, true, false);
        Assert.Equal(0m, noPrice.Volume);
        Assert.Equal(0m, noPrice.Amount);
    }
}
