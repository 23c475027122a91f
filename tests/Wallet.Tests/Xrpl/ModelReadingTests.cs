/*
 * Checks how XRPL JSON turns into the model classes. Account objects become one class per
 * LedgerEntryType, and an API v2 tx answer becomes a response class with its meta and date.
 * Request JSON is read through TransactionRequestConverter, and a transaction passes through
 * System.Text.Json with its concrete class kept.
 */
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Transactions;

namespace Wallet.Tests.Xrpl;

public class ModelReadingTests
{
    private const string Alice = "rAliceAAAAAAAAAAAAAAAAAAAAAAAAAAA";
    private const string Issuer = "rIssuerIIIIIIIIIIIIIIIIIIIIIIIIII";

    [Fact]
    public void AccountObjects_EntriesReadAsTheirLedgerType()
    {
        // In $$$ raw strings only triple braces interpolate, so the JSON braces need no escaping.
        var json = $$$"""
        {"account":"{{{Alice}}}","ledger_index":12,"limit":400,"marker":"M1","account_objects":[
          {"LedgerEntryType":"RippleState","Flags":131072,"index":"AA01",
           "Balance":{"currency":"USD","issuer":"rrrrrrrrrrrrrrrrrrrrBZbvji","value":"-10"},
           "HighLimit":{"currency":"USD","issuer":"{{{Alice}}}","value":"1000000000"},
           "LowLimit":{"currency":"USD","issuer":"{{{Issuer}}}","value":"0"}},
          {"LedgerEntryType":"Offer","Account":"{{{Alice}}}","Flags":131072,"Sequence":7,"Expiration":757382400,
           "TakerGets":"50000000","TakerPays":{"currency":"USD","issuer":"{{{Issuer}}}","value":"100"},"index":"AA02"},
          {"LedgerEntryType":"Ticket","Account":"{{{Alice}}}","TicketSequence":9,"index":"AA03"},
          {"LedgerEntryType":"NFTokenPage","NFTokens":[{"NFToken":{"NFTokenID":"000800","URI":"697066733A2F2F"}}],"index":"AA04"},
          {"LedgerEntryType":"Check","Account":"{{{Alice}}}","index":"AA05"}]}
        """;

        // The converter picks the class from LedgerEntryType, and the entries keep their array
        // order.
        var result = JsonConvert.DeserializeObject<AccountObjects>(json)!;

        Assert.Equal("M1", result.Marker);
        var line = Assert.IsType<LORippleState>(result.AccountObjectList[0]);
        Assert.Equal("AA01", line.Index);
        // Flags 131072 must set both RippleStateFlags names checked here.
        Assert.True(line.Flags.HasFlag(RippleStateFlags.HighReserve) && line.Flags.HasFlag(RippleStateFlags.lsfHighReserve));
        Assert.Equal(-10m, line.Balance.ValueAsNumber);
        Assert.Equal(Issuer, line.LowLimit.Issuer);
        var offer = Assert.IsType<LOOffer>(result.AccountObjectList[1]);
        // TakerGets as a bare string is XRP: 50000000 drops read as 50.
        Assert.Equal(50m, offer.TakerGets.ValueAsXrp);
        Assert.Equal(100m, offer.TakerPays.ValueAsNumber);
        Assert.True(offer.Flags.HasFlag(OfferFlags.lsfSell));
        // Expiration counts seconds from the ledger's own epoch, not the Unix one, and is read as
        // a UTC DateTime.
        Assert.Equal(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc), offer.Expiration);
        Assert.Equal(9u, Assert.IsType<LOTicket>(result.AccountObjectList[2]).TicketSequence);
        Assert.Equal("000800", Assert.IsType<LONFTokenPage>(result.AccountObjectList[3]).NFTokens.Single().NFTokenID);
        Assert.Equal(LedgerEntryType.Check, result.AccountObjectList[4].LedgerEntryType);
        // The enum member is NfTokenPage while the JSON says NFTokenPage, so the entry type is not
        // read by a case-exact name match.
        Assert.Equal(LedgerEntryType.NfTokenPage, result.AccountObjectList[3].LedgerEntryType);
    }

    [Fact]
    public void Tx_ApiV2AnswerReadsIntoResponseClass()
    {
        var json = $$$"""
        {"hash":"H1","ledger_index":20,"validated":true,"close_time_iso":"2023-11-05T14:15:10Z",
         "meta":{"TransactionIndex":0,"TransactionResult":"tesSUCCESS","delivered_amount":"1000000","AffectedNodes":[]},
         "tx_json":{"Account":"{{{Alice}}}","Destination":"{{{Issuer}}}","Amount":"1000000","DeliverMax":"1000000",
           "Fee":"12","Flags":0,"Sequence":5,"SourceTag":77,"TransactionType":"Payment","date":752508910,
           "Memos":[{"Memo":{"MemoData":"6869"}}]}}
        """;

        // In API v2 the transaction sits under tx_json, with hash and close_time_iso beside it,
        // and the hash must still reach the response object.
        var summary = JsonConvert.DeserializeObject<TransactionSummary>(json)!;

        var payment = Assert.IsType<PaymentResponse>(summary.Transaction);
        Assert.Equal("H1", payment.Hash);
        Assert.Equal(new DateTime(2023, 11, 5, 14, 15, 10, DateTimeKind.Utc), payment.Date);
        // Date must equal close_time_iso; the ledger-epoch date field in tx_json names the same
        // instant.
        Assert.Equal(summary.CloseTimeIso, payment.Date);
        // MemoData is hex, and MemoValue gives it back as text.
        Assert.Equal("hi", payment.MemoValue);
        // A fee of 12 drops is 0.000012 XRP.
        Assert.Equal(0.000012m, payment.Fee.ValueAsXrp);
        // delivered_amount is exposed as ActuallyDeliveredAmount, and the response shares the very
        // same meta instance.
        Assert.Equal(1m, summary.Meta.ActuallyDeliveredAmount.ValueAsXrp);
        Assert.Same(summary.Meta, payment.Meta);
    }

    [Fact]
    public void RequestConverter_KeepsFieldsWithoutProperties()
    {
        var json = $$$"""
        {"TransactionType":"Payment","Account":"{{{Alice}}}","Destination":"{{{Issuer}}}","Amount":"10","Flags":131072,"LastLedgerSequence":30}
        """;
        var converter = new TransactionRequestConverter();

        // One converter reads both inputs and picks the class by TransactionType: Payment for the
        // first, NFTokenMintResponse for the mint.
        var tx = JsonConvert.DeserializeObject<ITransactionCommon>(json, converter);
        var mint = JsonConvert.DeserializeObject<ITransactionCommon>("""{"TransactionType":"NFTokenMint","URI":"68"}""", converter);

        var payment = Assert.IsType<Payment>(tx);
        // With no Fee in the input, Fee stays null, and a null Fee is left out when written.
        Assert.Null(payment.Fee);
        var written = JsonConvert.SerializeObject(payment);
        // LastLedgerSequence and Flags must survive a read and write round trip through the
        // converter.
        Assert.Contains("\"LastLedgerSequence\":30", written);
        Assert.Contains("\"Flags\":131072", written);
        Assert.DoesNotContain("Fee", written);
        Assert.Equal("68", Assert.IsType<NFTokenMintResponse>(mint).URI);
    }

    [Fact]
    public void TransactionThroughSystemTextJson_KeepsItsClass()
    {
        ITransactionCommon offer = new OfferCreate
        {
            Account = Alice, Sequence = 3, Flags = OfferCreateFlags.TfSell,
            TakerGets = new() { Value = "5000000" },
            TakerPays = new() { CurrencyCode = "USD", Issuer = Issuer, Value = "10" }
        };

        // Serialized through the interface type, so the payload must carry enough to choose
        // OfferCreate again when read back.
        var text = System.Text.Json.JsonSerializer.Serialize(offer);
        var back = System.Text.Json.JsonSerializer.Deserialize<ITransactionCommon>(text);

        var read = Assert.IsType<OfferCreate>(back);
        Assert.Equal(OfferCreateFlags.TfSell, read.Flags);
        // The XRP side has no currency code and reads back as 5 XRP from 5000000 drops.
        Assert.Equal(5m, read.TakerGets.ValueAsXrp);
        Assert.Equal("USD", read.TakerPays.CurrencyCode);
    }
}
