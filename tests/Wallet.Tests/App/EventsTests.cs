/*
 * Checks the events service for a wallet added by address alone. It covers two things: how
 * account_tx requests are paged through the test ledger's markers, and how often a live
 * transaction from the ledger notifier reaches OnNewTransaction. The test ledger answers each
 * account_tx with a marker equal to the number of requests so far, so the recorded markers show
 * which call started a fresh listing and which call continued one.
 */
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Models.Subscriptions;
using ZenriTro.Application.Commands.Wallets;
using ZenriTro.Application.Services.Events;
using ZenriTro.Application.Services.Wallet;

namespace Wallet.Tests.App;

public class EventsTests
{
    /// <summary>A validated stream message of 10 XRP paid to the test ledger's account.</summary>
    private static readonly TransactionStream Received = JsonConvert.DeserializeObject<TransactionStream>("""
        {"type":"transaction","validated":true,"engine_result":"tesSUCCESS","ledger_index":40,"hash":"HASH1",
         "tx_json":{"TransactionType":"Payment","Account":"rPT1Sjq2YGrBMTttX4GZHjKu9dyfzbpAYe","Destination":"@L",
                    "Amount":"10000000","Fee":"12","Sequence":5,"date":757382410},
         "meta":{"TransactionIndex":0,"TransactionResult":"tesSUCCESS","delivered_amount":"10000000","AffectedNodes":[
           {"ModifiedNode":{"LedgerEntryType":"AccountRoot","LedgerIndex":"R1","FinalFields":{"Account":"@L",
            "Balance":"110000000","Flags":0,"OwnerCount":0,"Sequence":7},"PreviousFields":{"Balance":"100000000"}}}]}}
        """.Replace("@L", Ledger.Address))!;

    [Fact]
    public async Task ARefreshStartsAtTheNewestPageAndRaisesEachLiveTransactionOnce()
    {
        await using var app = new AppHost();
        await app.Get<IWalletsService>().AddAsync(new AddWalletCommand { ClassicAddress = Ledger.Address });
        var events = app.Get<IEventsService>();
        var raised = 0;
        events.OnNewTransaction += _ => Task.FromResult(++raised);

        await events.GetAll();
        await events.GetNext();
        await events.GetAll();
        // The first GetAll sends no marker and gets 1 back, GetNext passes that 1 on, and the
        // second GetAll starts again from no marker.
        Assert.Equal(new object?[] { null, 1, null }, app.Ledger.TxMarkers);

        // One payment from the notifier, after two GetAll calls, must reach the handler exactly
        // once.
        await app.Ledger.Notifier.OnTransaction(Received);
        Assert.Equal(1, raised);
    }
}
