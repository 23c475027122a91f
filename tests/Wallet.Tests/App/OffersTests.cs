/*
 * Checks how the offer service built by ServiceActivator for the test ledger's account merges a
 * live OfferCreate from the ledger notifier with the offers it loads through account_objects.
 * Offer 8 is both among the ledger objects and in the stream message, so a merge that duplicates
 * would show up as a second row.
 */
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Subscriptions;
using ZenriTro.Application.Dtos.Offers;
using ZenriTro.Application.Services;

namespace Wallet.Tests.App;

public class OffersTests
{
    private const string Issuer = "rPT1Sjq2YGrBMTttX4GZHjKu9dyfzbpAYe";

    /// <summary>
    /// The list item type the test supplies; the mapping delegate passed to GetOfferService fills
    /// only these two fields, which are the ones the assertions read.
    /// </summary>
    public class Row
    {
        public uint Sequence;
        public decimal Gets;
    }

    /// <summary>A validated OfferCreate of the test ledger's account that leaves offer 8 (20 XRP for 40 USD) on the book.</summary>
    private static TransactionStream Created() => JsonConvert.DeserializeObject<TransactionStream>("""
        {"type":"transaction","validated":true,"engine_result":"tesSUCCESS","ledger_index":40,"hash":"HASH8",
         "tx_json":{"TransactionType":"OfferCreate","Account":"@L","Sequence":8,"Fee":"12","date":757382410,
                    "TakerGets":"20000000","TakerPays":{"currency":"USD","issuer":"@I","value":"40"}},
         "meta":{"TransactionIndex":0,"TransactionResult":"tesSUCCESS","AffectedNodes":[
           {"CreatedNode":{"LedgerEntryType":"Offer","LedgerIndex":"OF8","NewFields":{"Account":"@L",
            "BookDirectory":"BD","Sequence":8,"TakerGets":"20000000","TakerPays":{"currency":"USD","issuer":"@I","value":"40"}}}}]}}
        """.Replace("@L", Ledger.Address).Replace("@I", Issuer))!;

    [Fact]
    public async Task AnOfferCreatedWhileTheListLoadsIsListedOnceAndTheListIsLoaded()
    {
        await using var app = new AppHost();
        app.Ledger.Objects.Add(new LOOffer
        {
            Account = Ledger.Address, Sequence = 8, TakerGets = new Currency { Value = "20000000" },
            TakerPays = new Currency { CurrencyCode = "USD", Issuer = Issuer, Value = "40" },
        });
        var model = new OfferListDto<Row>();
        using var service = app.Get<ServiceActivator>().GetOfferService<Row>(Ledger.Address, null!, null!, model,
            (row, offer) => (row.Sequence, row.Gets) = (offer.Sequence, offer.TakerGets.Balance));

        // The create event reaches the service before the load's answer does.
        await app.Ledger.Notifier.OnTransaction(Created());
        // The load starts only here, after the create event has already been delivered.
        await service.BeginReceiveDataAsync();
        Assert.True(model.IsLoaded);
        // TakerGets of 20000000 drops maps to a Balance of 20, so the single row reads sequence 8
        // and 20.
        Assert.Equal([(8u, 20m)], model.Items.Select(x => (x.Sequence, x.Gets)));

        // A create event for the offer the load listed leaves it listed once.
        await app.Ledger.Notifier.OnTransaction(Created());
        Assert.Single(model.Items);
    }
}
