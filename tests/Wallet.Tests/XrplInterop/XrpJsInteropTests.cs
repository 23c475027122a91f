/*
 * Checks XrpJsInterop against a fake JS module that answers every call with preset JSON. Error
 * objects must turn into NotConnectedException or XrplException carrying the server's message, and
 * raw transaction JSON handed to Transaction must reach OnTransaction handlers deserialized.
 */
using Microsoft.JSInterop;
using Wallet.Ex.XRPL.Exceptions;
using Wallet.Ex.XRPL.Interop;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Subscriptions;
using Wallet.Ex.XRPL.Models.Transactions;

namespace Wallet.Tests.XrplInterop;

public class XrpJsInteropTests
{
    /// <summary>The JS module: answers the next call with the given JSON, as xrplInterop.js writes it.</summary>
    private sealed class Module : IJSRuntime, IJSObjectReference
    {
        /// <summary>
        /// Set before each call; every call except "import" returns it, so the cast works only
        /// where the interop asks for a string result.
        /// </summary>
        public string Next = "";

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) =>
            InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        /// <summary>
        /// "import" returns the fake itself, which stands in for both the runtime and the imported
        /// module.
        /// </summary>
        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args) =>
            ValueTask.FromResult(identifier == "import" ? (TValue)(object)this : (TValue)(object)Next);

        /// <summary>
        /// Nothing to release.
        /// </summary>
        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    [Fact]
    public async Task ConnectionFailuresAndLedgerErrorsBecomeTheirExceptionsWithTheServerText()
    {
        var module = new Module();
        var interop = new XrpJsInterop(module);

        // An error with connection true must become NotConnectedException with the message
        // unchanged.
        module.Next = """{"error":{"connection":true,"name":"","message":"Connection failed.","data":null}}""";
        var notConnected = await Assert.ThrowsAsync<NotConnectedException>(() => interop.ConnectAsync());
        Assert.Equal("Connection failed.", notConnected.Message);

        // With connection false, a ledger error whose data holds a code becomes XrplException.
        module.Next = """{"error":{"connection":false,"name":"","message":"Account not found.","data":{"error":"actNotFound"}}}""";
        var ledgerError = await Assert.ThrowsAsync<XrplException>(
            () => interop.AccountInfo(new AccountInfoRequest("rHb9CJAWyB4rj91VRWn96DkukG4bwdtyTh")));
        Assert.StartsWith("account not found", ledgerError.Message, StringComparison.InvariantCultureIgnoreCase);
    }

    [Fact]
    public async Task StreamedTransactionReachesOnTransaction()
    {
        var interop = new XrpJsInterop(new Module());
        TransactionStream? received = null;
        interop.OnTransaction += tx => { received = tx; return Task.CompletedTask; };

        // The JSON goes straight to Transaction, as if pushed from JS; the module is never called.
        await interop.Transaction("""
            {"type":"transaction","validated":true,"engine_result":"tesSUCCESS","ledger_index":4,
             "close_time_iso":"2026-12-13T12:32:22Z","hash":"3BA92B6F",
             "tx_json":{"TransactionType":"Payment","Account":"rHb9CJAWyB4rj91VRWn96DkukG4bwdtyTh",
                        "Destination":"rNDwJQrZD1HCXUWncRh4FAo2DSSLGU1k6M","DeliverMax":"100000000","Fee":"12",
                        "Sequence":3,"date":850480342},
             "meta":{"TransactionResult":"tesSUCCESS","AffectedNodes":[],"delivered_amount":"100000000"}}
            """);

        Assert.NotNull(received);
        Assert.True(received!.Validated);
        Assert.Equal("3BA92B6F", received.Hash);
        // TransactionType Payment must deserialize to PaymentResponse.
        var payment = Assert.IsType<PaymentResponse>(received.Transaction);
        Assert.Equal("rNDwJQrZD1HCXUWncRh4FAo2DSSLGU1k6M", payment.Destination);
        Assert.Equal("tesSUCCESS", received.Meta.TransactionResult);
    }
}
