using Newtonsoft.Json;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Subscriptions;
using Wallet.Ex.XRPL.Models.Transactions;
using XRPL.DataRippleService.Exchanges;
using XRPL_Helper.Extensions;
using XRPL_Helper.Subscribe;

namespace Wallet.Tests.Xrpl;

/// <summary>
/// Validated "transaction" stream messages in rippled's shape, read into TransactionStream and fed
/// to XrplAccountNotifier and NodeResult.
/// </summary>
public class StreamTests
{
    private const string Alice = "rAliceAAAAAAAAAAAAAAAAAAAAAAAAAAA";
    private const string Bob = "rBobBBBBBBBBBBBBBBBBBBBBBBBBBBBBB";
    private const string Issuer = "rIssuerIIIIIIIIIIIIIIIIIIIIIIIIII";

    /// <summary>
    /// The template with each &lt;n&gt; replaced by the n-th value.
    /// </summary>
    private static string T(string template, params object[] values) =>
        values.Select((v, i) => (v, i)).Aggregate(template, (t, p) => t.Replace($"<{p.i}>", $"{p.v}"));

    /// <summary>
    /// Shorthand for Read with the stream type; parameters keep the same meaning.
    /// </summary>
    private static TransactionStream Stream(string txJson, string nodes, string extraMeta = "", bool validated = true) =>
        Read<TransactionStream>(txJson, nodes, extraMeta, validated);

    /// <summary>
    /// The same message read as TClass, e.g. as the TransactionSummary of a tx answer.
    /// </summary>
    private static TClass Read<TClass>(string txJson, string nodes, string extraMeta = "", bool validated = true)
    {
        // Placeholder 0 is the validated flag, 1 the transaction fields spliced after Fee and
        // date, 2 extra meta fields placed directly before AffectedNodes (so a non-empty value
        // must end with a comma), 3 the comma-joined affected nodes. Hash HASH1 and close_time_iso
        // 00:00:10Z are fixed and reappear in the trade assertions.
        var json = T("""
            {"type":"transaction","validated":<0>,"engine_result":"tesSUCCESS","ledger_index":40,
             "close_time_iso":"2024-01-01T00:00:10Z","hash":"HASH1",
             "tx_json":{"Fee":"12","date":757382410,<1>},
             "meta":{"TransactionIndex":0,"TransactionResult":"tesSUCCESS",<2>"AffectedNodes":[<3>]}}
            """, (validated ? "true" : "false"), txJson, extraMeta, nodes);
        // The @ substitution runs after T, so values passed into T may themselves contain @A, @B
        // or @I.
        return JsonConvert.DeserializeObject<TClass>(json.Replace("@A", Alice).Replace("@B", Bob).Replace("@I", Issuer))!;
    }

    /// <summary>
    /// LedgerIndex is "R" plus the address's second character, e.g. Alice gives "RA". Account and
    /// Flags 0 are already in FinalFields, so final supplies only Balance, OwnerCount and Sequence.
    /// </summary>
    private static string Root(string kind, string account, string final, string previous) =>
        T("""{"<0>":{"LedgerEntryType":"AccountRoot","LedgerIndex":"R<1>","FinalFields":{"Account":"<2>","Flags":0,<3>},"PreviousFields":{<4>}}}""", kind, account[1], account, final, previous);

    /// <summary>
    /// Builds an issued USD amount; the RippleState nodes below also use it for Balance, always
    /// with the same fixed issuer address.
    /// </summary>
    private static string Usd(string account, string value) => T("""{"currency":"USD","issuer":"<0>","value":"<1>"}""", account, value);

    /// <summary>
    /// Each handler appends one tagged string and returns a completed task, so the list reflects
    /// the exact order in which the notifier raised its events.
    /// </summary>
    private static (XrplAccountNotifier Notifier, List<string> Events) Watch(string account)
    {
        var notifier = new XrplAccountNotifier(account);
        var events = new List<string>();
        Task Add(string e) { events.Add(e); return Task.CompletedTask; }
        notifier.OnNewTransaction += _ => Add("tx");
        notifier.OnMessage += m => Add("msg:" + m);
        notifier.OnAccountRoot += r => Add($"root:{r.Account}:{r.Balance.ValueAsXrp}:{r.OwnerCount}");
        notifier.OnPaymentReceived += c => Add("received:" + c.ValueAsXrp);
        notifier.OnPaymentSent += c => Add("sent:" + c.ValueAsXrp);
        notifier.OnRippleState += s => Add("line:" + s.Balance.Value);
        notifier.OnAddNewTrustLine += s => Add("newline:" + s.GetIssuer());
        notifier.OnTrustSet += t => Add("trustset:" + t.LimitAmount.Value);
        notifier.OnOfferCreate += o => Add("offer:" + o.Sequence);
        notifier.OnOfferPartialFilled += o => Add($"partial:{o.Sequence}:{o.TakerGets.Value}");
        notifier.OnOfferFilled += o => Add("filled:" + o.Sequence);
        notifier.OnOfferCancelInCreate += o => Add("cancelled:" + o.Sequence);
        notifier.OnHistory += h => Add("history:" + h.Count);
        // Single throws unless the balance list holds exactly one entry, which these tests rely
        // on.
        notifier.OnBalance += b => Add($"balance:{b.Single().currency}:{b.Single().amount_change}");
        notifier.OnTicketCreate += t => Add($"tickets:{t.Sequence}+{t.TicketCount}");
        notifier.OnTicketRemove += n => Add("ticketused:" + n);
        return (notifier, events);
    }

    /// <summary>
    /// Alice sends 10 XRP (10000000 drops) with a 12-drop fee: her balance falls 100000000 to
    /// 89999988, i.e. 10000012 drops, and Bob's rises 50000000 to 60000000.
    /// </summary>
    private static TransactionStream XrpPayment(bool validated = true) => Stream(
        "\"TransactionType\":\"Payment\",\"Account\":\"@A\",\"Destination\":\"@B\",\"Amount\":\"10000000\",\"DeliverMax\":\"10000000\",\"Sequence\":5",
        Root("ModifiedNode", Alice, "\"Balance\":\"89999988\",\"OwnerCount\":0,\"Sequence\":6", "\"Balance\":\"100000000\",\"Sequence\":5") + "," +
        Root("ModifiedNode", Bob, "\"Balance\":\"60000000\",\"OwnerCount\":0,\"Sequence\":1", "\"Balance\":\"50000000\""),
        "\"delivered_amount\":\"10000000\",", validated);

    [Fact]
    public async Task Payment_ReceiverAndSenderAreTold()
    {
        var (bob, bobEvents) = Watch(Bob);
        var (alice, aliceEvents) = Watch(Alice);

        // Each notifier gets its own freshly read copy of the same payment.
        await bob.OnTransaction(XrpPayment());
        await alice.OnTransaction(XrpPayment());
        // The exact-list assertion below proves this unvalidated copy added no events for Bob.
        await bob.OnTransaction(XrpPayment(validated: false));

        // Bob's root shows 60 XRP, i.e. 60000000 drops divided by one million.
        Assert.Equal(new[] { "tx", $"root:{Bob}:60:0", "msg:Received Currency: 10 XRP" + Environment.NewLine + "From " + Alice, "received:10" }, bobEvents);
        Assert.Contains("sent:10", aliceEvents);
        Assert.Contains($"root:{Alice}:89.999988:0", aliceEvents);

        // Without an account, NodeResult reports both sides: Alice's delta is (89999988 -
        // 100000000) / 1000000 = -10.000012 XRP, amount plus fee.
        var result = new NodeResult(XrpPayment());
        Assert.Equal(-10.000012m, result.AccountChanges.Single(c => c.Account == Alice).Delta.Single().ValueAsXrp);
        Assert.Equal(10m, result.AccountChanges.Single(c => c.Account == Bob).Delta.Single().ValueAsXrp);
        // A plain payment crosses no offer, so no trade history.
        Assert.Empty(result.History);
    }

    [Fact]
    public async Task TrustSet_NewLineAndLimitReported()
    {
        // Bob sets a 1000 USD limit toward the issuer.
        var tx = "\"TransactionType\":\"TrustSet\",\"Account\":\"@B\",\"Flags\":131072,\"Sequence\":3,\"LimitAmount\":" + Usd("@I", "1000");
        // The new line starts at balance 0 with Bob on the high side; Bob's root pays the 12-drop
        // fee (60000000 to 59999988) and OwnerCount goes 0 to 1.
        var nodes = T("""{"CreatedNode":{"LedgerEntryType":"RippleState","LedgerIndex":"RS1","NewFields":{"Flags":2228224,"Balance":<0>,"HighLimit":<1>,"LowLimit":<2>}}},""", Usd("rrrrrrrrrrrrrrrrrrrrBZbvji", "0"), Usd("@B", "1000"), Usd("@I", "0")) +
            """{"CreatedNode":{"LedgerEntryType":"DirectoryNode","LedgerIndex":"D1","NewFields":{"Owner":"@B","RootIndex":"D1"}}},""" +
            Root("ModifiedNode", Bob, "\"Balance\":\"59999988\",\"OwnerCount\":1,\"Sequence\":4", "\"Balance\":\"60000000\",\"OwnerCount\":0,\"Sequence\":3");
        var stream = Stream(tx, nodes);
        var (bob, events) = Watch(Bob);

        await bob.OnTransaction(stream);

        Assert.Contains("line:0", events);
        Assert.Contains("newline:" + Issuer, events);
        Assert.Contains($"root:{Bob}:59.999988:1", events);
        Assert.Contains("trustset:1000", events);
        Assert.Contains(events, e => e.StartsWith("msg:Trustline SET"));
        // The same JSON read as a TransactionSummary must yield the same single created
        // RippleState for Bob.
        Assert.Single(new NodeResult(stream, Bob).CreatedRippleStates);
        Assert.Single(new NodeResult(Read<TransactionSummary>(tx, nodes), Bob).CreatedRippleStates);
    }

    [Fact]
    public void IssuerPayment_SenderWithOnlyItsRootIsAmongTheChanges()
    {
        // The issuer pays Bob 10 USD; only the issuer's root and Bob's line change.
        var tx = "\"TransactionType\":\"Payment\",\"Account\":\"@I\",\"Destination\":\"@B\",\"Sequence\":7,\"Amount\":" + Usd("@I", "10");
        var nodes = Root("ModifiedNode", Issuer, "\"Balance\":\"99999988\",\"OwnerCount\":0,\"Sequence\":8", "\"Balance\":\"100000000\",\"Sequence\":7") + "," +
            T("""{"ModifiedNode":{"LedgerEntryType":"RippleState","LedgerIndex":"RSB","FinalFields":{"Flags":131072,"Balance":<0>,"HighLimit":<1>,"LowLimit":<2>},"PreviousFields":{"Balance":<3>}}}""", Usd("rrrrrrrrrrrrrrrrrrrrBZbvji", "-10"), Usd("@B", "1000"), Usd("@I", "0"), Usd("rrrrrrrrrrrrrrrrrrrrBZbvji", "0"));

        // Bob comes first even though the issuer's root is the first affected node, for both the
        // stream and the summary read with a null account.
        Assert.Equal(new[] { Bob, Issuer }, new NodeResult(Stream(tx, nodes)).AccountChanges.Select(c => c.Account));
        Assert.Equal(new[] { Bob, Issuer }, new NodeResult(Read<TransactionSummary>(tx, nodes), null).AccountChanges.Select(c => c.Account));
    }

    /// <summary>
    /// Alice offers 20 XRP for 40 USD and crosses Bob's offer 8: its TakerGets falls 100 to 60 USD
    /// and TakerPays 50 to 30 XRP, so 40 USD and 20 XRP change hands. Alice's XRP drops by 20 plus
    /// the 12-drop fee, Bob's rises by 20, Alice's line goes 10 to 50, and Bob's high-side line
    /// goes -100 to -60.
    /// </summary>
    private static TransactionStream PartlyFilledOffer() => Stream(
        "\"TransactionType\":\"OfferCreate\",\"Account\":\"@A\",\"Sequence\":12,\"TakerGets\":\"20000000\",\"TakerPays\":" + Usd("@I", "40"),
        T("""{"ModifiedNode":{"LedgerEntryType":"Offer","LedgerIndex":"OF8","FinalFields":{"Account":"@B","BookDirectory":"BD","BookNode":"0","Flags":0,"OwnerNode":"0","Sequence":8,"TakerGets":<0>,"TakerPays":"30000000"},"PreviousFields":{"TakerGets":<1>,"TakerPays":"50000000"}}},""", Usd("@I", "60"), Usd("@I", "100")) +
        Root("ModifiedNode", Alice, "\"Balance\":\"979999988\",\"OwnerCount\":1,\"Sequence\":13", "\"Balance\":\"1000000000\",\"Sequence\":12") + "," +
        Root("ModifiedNode", Bob, "\"Balance\":\"520000000\",\"OwnerCount\":2,\"Sequence\":9", "\"Balance\":\"500000000\"") + "," +
        T("""{"ModifiedNode":{"LedgerEntryType":"RippleState","LedgerIndex":"RSA","FinalFields":{"Flags":65536,"Balance":<0>,"LowLimit":<1>,"HighLimit":<2>},"PreviousFields":{"Balance":<3>}}},""", Usd("rrrrrrrrrrrrrrrrrrrrBZbvji", "50"), Usd("@A", "1000"), Usd("@I", "0"), Usd("rrrrrrrrrrrrrrrrrrrrBZbvji", "10")) +
        T("""{"ModifiedNode":{"LedgerEntryType":"RippleState","LedgerIndex":"RSB","FinalFields":{"Flags":131072,"Balance":<0>,"HighLimit":<1>,"LowLimit":<2>},"PreviousFields":{"Balance":<3>}}}""", Usd("rrrrrrrrrrrrrrrrrrrrBZbvji", "-60"), Usd("@B", "1000"), Usd("@I", "0"), Usd("rrrrrrrrrrrrrrrrrrrrBZbvji", "-100")));

    [Fact]
    public async Task OfferCreate_PartlyFilledOfferTradeAndBalance()
    {
        var (bob, events) = Watch(Bob);

        await bob.OnTransaction(PartlyFilledOffer());

        // Offer 8 stays open with 60 USD left.
        Assert.Contains("partial:8:60", events);
        Assert.Contains("line:-60", events);
        Assert.Contains("history:1", events);
        // Bob's line moved from -100 to -60 and the reported change is -40, matching the 40 USD
        // Bob gave up.
        Assert.Contains("balance:USD:-40", events);
        Assert.DoesNotContain(events, e => e.StartsWith("filled") || e.StartsWith("cancelled"));

        var result = new NodeResult(PartlyFilledOffer(), Bob);
        ExchangeObject trade = result.History.Single();
        // The rate is 20 / 40 = 0.5, and offer_sequence is 12, the taker's Sequence, not Bob's
        // offer 8.
        Assert.Equal((Bob, Alice, "USD", Issuer), (trade.seller, trade.buyer, trade.base_currency, trade.base_issuer));
        Assert.Equal((40d, 20d, 0.5d, 12u), (trade.base_amount, trade.counter_amount, trade.rate, trade.offer_sequence));
        Assert.Equal(("HASH1", new DateTime(2024, 1, 1, 0, 0, 10, DateTimeKind.Utc)), (trade.tx_hash, trade.executed_time));
        // final_balance is the RippleState's stored FinalFields balance, not flipped to Bob's
        // side.
        Assert.Equal(-60m, result.BalanceChange.Single().final_balance);
        // With no account filter, each of the two changed RippleStates gives one entry.
        Assert.Equal(2, new NodeResult(PartlyFilledOffer()).BalanceChange.Count);
    }

    /// <summary>
    /// The book notifier watches USD from Issuer against XRP.
    /// </summary>
    [Fact]
    public async Task BookNotifier_OfferBridgedThroughXrpFillsTheWatchedBook()
    {
        var book = new XrplBookNotifier(new() { Currency = "USD", Issuer = Issuer }, new() { Currency = "XRP" });
        var filled = new List<uint>();
        book.OnOfferPartialFilled += o => { filled.Add(o.Sequence); return Task.CompletedTask; };
        // Alice trades EUR for USD, which is not the watched pair, but the transaction still
        // reduces Bob's USD/XRP offer 8 from 70 to 60 USD.
        var bridged = Stream(
            "\"TransactionType\":\"OfferCreate\",\"Account\":\"@A\",\"Sequence\":12,\"TakerGets\":" + T("""{"currency":"EUR","issuer":"@I","value":"10"}""") + ",\"TakerPays\":" + Usd("@I", "10"),
            T("""{"ModifiedNode":{"LedgerEntryType":"Offer","LedgerIndex":"OF8","FinalFields":{"Account":"@B","BookDirectory":"BD","BookNode":"0","Flags":0,"OwnerNode":"0","Sequence":8,"TakerGets":<0>,"TakerPays":"30000000"},"PreviousFields":{"TakerGets":<1>,"TakerPays":"35000000"}}}""", Usd("@I", "60"), Usd("@I", "70")));

        await book.OnTransaction(PartlyFilledOffer());
        await book.OnTransaction(bridged);

        // Both streams report offer 8, the maker's Sequence, as partly filled.
        Assert.Equal(new[] { 8u, 8u }, filled);
    }

    [Theory]
    [InlineData(false, "cancelled:8")]
    [InlineData(true, "filled:8")]
    public async Task OfferCancel_DeletedOfferWithoutAmountChangeIsCancelled(bool amountsMoved, string expected)
    {
        // With PreviousFields the deleted offer shows TakerGets 80 to 60 USD and TakerPays 40 to
        // 30 XRP; without them nothing moved.
        var previous = amountsMoved ? T(""","PreviousFields":{"TakerGets":<0>,"TakerPays":"40000000"}""", Usd("@I", "80")) : "";
        var stream = Stream(
            "\"TransactionType\":\"OfferCancel\",\"Account\":\"@B\",\"Sequence\":9,\"OfferSequence\":8",
            T("""{"DeletedNode":{"LedgerEntryType":"Offer","LedgerIndex":"OF8","FinalFields":{"Account":"@B","BookDirectory":"BD","BookNode":"0","Flags":0,"OwnerNode":"0","Sequence":8,"TakerGets":<0>,"TakerPays":"30000000"}<1>}},""", Usd("@I", "60"), previous) +
            Root("ModifiedNode", Bob, "\"Balance\":\"519999988\",\"OwnerCount\":1,\"Sequence\":10", "\"Balance\":\"520000000\",\"OwnerCount\":2,\"Sequence\":9"));
        var (bob, events) = Watch(Bob);

        await bob.OnTransaction(stream);

        Assert.Contains(expected, events);
        // Exactly one of filled or cancelled fires, never both.
        Assert.Single(events, e => e.StartsWith("filled") || e.StartsWith("cancelled"));
        // The OfferCancel tx_json is read into OfferCancelResponse with its OfferSequence intact.
        Assert.Equal(8u, Assert.IsType<OfferCancelResponse>(stream.Transaction).OfferSequence);
    }

    [Fact]
    public async Task TicketCreate_TicketsCreatedThenOneUsed()
    {
        // Created tickets carry NewFields and deleted ones FinalFields; LedgerIndex is "T" plus
        // the ticket sequence.
        static string Ticket(string kind, string fields, uint seq) =>
            T("""{"<0>":{"LedgerEntryType":"Ticket","LedgerIndex":"T<1>","<2>":{"Account":"@A","TicketSequence":<3>}}}""", kind, seq, fields, seq);
        // Alice's Sequence 20 creates tickets 21 and 22, and her root's Sequence jumps from 20 to
        // 23.
        var create = Stream(
            "\"TransactionType\":\"TicketCreate\",\"Account\":\"@A\",\"Sequence\":20,\"TicketCount\":2",
            Ticket("CreatedNode", "NewFields", 21) + "," + Ticket("CreatedNode", "NewFields", 22) + "," +
            Root("ModifiedNode", Alice, "\"Balance\":\"99999988\",\"OwnerCount\":2,\"Sequence\":23", "\"Balance\":\"100000000\",\"OwnerCount\":0,\"Sequence\":20"));
        // Sequence 0 with TicketSequence 21 consumes ticket 21, which is deleted.
        var use = Stream(
            "\"TransactionType\":\"AccountSet\",\"Account\":\"@A\",\"Sequence\":0,\"TicketSequence\":21",
            Ticket("DeletedNode", "FinalFields", 21) + "," +
            Root("ModifiedNode", Alice, "\"Balance\":\"99999976\",\"OwnerCount\":1,\"Sequence\":23", "\"Balance\":\"99999988\",\"OwnerCount\":2"));
        var (alice, events) = Watch(Alice);

        await alice.OnTransaction(create);
        await alice.OnTransaction(use);

        // The event carries the creating transaction's Sequence and the ticket count.
        Assert.Contains("tickets:20+2", events);
        Assert.Contains("msg:Success to create 2 Tickets", events);
        Assert.Contains("ticketused:21", events);
        // Ticket 22 and any other sequence starting with 2 must not be reported as used.
        Assert.DoesNotContain(events, e => e.StartsWith("ticketused:2") && e != "ticketused:21");
    }
}
