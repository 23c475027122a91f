/*
 * Tests of the client service in which a fake JS runtime records every call and answers requests
 * with canned JSON. Events come back either through the static XrpJsCallbacks or through the .NET
 * reference the service handed to JS. The checks cover remembering the subscribed account across
 * connects, the reserve read from server_state, and a single reconnect after a drop.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop;
using Wallet.Ex.XRPL.Interop;
using ZenriTro.Application.Services.Xrpl;

namespace Wallet.Tests.App;

/// <summary>
/// The app's XrplClientService over a recording xrpl.js module.
/// </summary>
public class XrplClientServiceTests
{
    /// <summary>
    /// Serves as both the runtime and the imported module: "import" returns this same object, so
    /// every later module call lands here too.
    /// </summary>
    private sealed class Module : IJSRuntime, IJSObjectReference
    {
        public List<string> Calls { get; } = new();
        public DotNetObjectReference<XrpJsInterop>? Listener;

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, object?[]? args) =>
            InvokeAsync<TValue>(identifier, CancellationToken.None, args);

        public ValueTask<TValue> InvokeAsync<TValue>(string identifier, CancellationToken cancellationToken, object?[]? args)
        {
            if (identifier == "import")
                return ValueTask.FromResult((TValue)(object)this);
            // Keeps the first XrpJsInterop reference passed in, so the test can raise a disconnect
            // through it later.
            Listener ??= args?.OfType<DotNetObjectReference<XrpJsInterop>>().FirstOrDefault();
            // A request is logged as "command json" so that subscribe messages can be counted; any
            // other call is logged by its name.
            Calls.Add(identifier == "request" ? $"{args![0]} {args[1]}" : identifier);
            // server_state answers with reserve_base 10000000 and reserve_inc 2000000 drops, and
            // url answers with a host. Every other call answers null.
            var result = identifier == "request" && (string)args![0]! == "server_state"
                ? """{"state":{"validated_ledger":{"reserve_base":10000000,"reserve_inc":2000000}}}"""
                : identifier == "url" ? "\"ws://127.0.0.1:6006\"" : "null";
            // Every answer is wrapped as {"result":…}; in the $$ raw string, {{result}} is the
            // interpolation.
            return ValueTask.FromResult((TValue)(object)$$"""{"result":{{result}}}""");
        }

        public ValueTask DisposeAsync() => ValueTask.CompletedTask;
    }

    /// <summary>
    /// The logged form of a subscribe request for account rA.
    /// </summary>
    private const string Subscribe = """subscribe {"accounts":["rA"]}""";

    private static AppHost Start(Module module) => new(configure: s =>
    {
        // Drops the last IXrplClientService registration, so the one registered before it is the
        // one resolved.
        s.Remove(s.Last(d => d.ServiceType == typeof(IXrplClientService)));
        s.AddSingleton<IJSRuntime>(module);
    });

    [Fact]
    public async Task TheSubscribedAccountIsRememberedForEachConnectUntilUnsubscribed()
    {
        var module = new Module();
        await using var app = Start(module);
        var client = app.Get<IXrplClientService>();

        await client.SubscribeAccount("rA");
        // Subscribing to the account already subscribed returns null.
        Assert.Null(await client.SubscribeAccount("rA"));
        await client.ConnectAsync();
        // Two subscribes: the one sent by SubscribeAccount and the one sent again by ConnectAsync.
        Assert.Equal(2, module.Calls.Count(c => c == Subscribe));
        // reserve_inc 2000000 drops is 2 XRP at 1,000,000 drops per XRP.
        Assert.Equal(2m, client.LineReserveFee.ValueAsXrp);

        await client.UnsubscribeAccount();
        Assert.Null(await client.UnsubscribeAccount());
        await client.ConnectAsync();
        // After unsubscribing, the connect sends no further subscribe, so the count stays at 2.
        Assert.Equal(2, module.Calls.Count(c => c == Subscribe));
        Assert.Single(module.Calls, """unsubscribe {"accounts":["rA"]}""");
    }

    [Fact]
    public async Task ConnectionEventsReachSubscribersAndADropReconnectsOnce()
    {
        var module = new Module();
        await using var app = Start(module);
        var client = app.Get<IXrplClientService>();
        var events = new List<string>();
        client.OnConnected += () => { events.Add("connected"); return Task.CompletedTask; };
        client.OnDisconnect += code => { events.Add($"disconnected {code}"); return Task.CompletedTask; };
        client.OnError += (code, message, _) => { events.Add($"{code} {message}"); return Task.CompletedTask; };

        await client.Initialize("ws://127.0.0.1:6006", autoConnect: true);
        await client.ConnectAsync();
        // The static callbacks reach the handlers registered above, in the order they are raised.
        await XrpJsCallbacks.Connected();
        await XrpJsCallbacks.Disconnected(1006);
        await XrpJsCallbacks.Error("badMessage", "Bad", null);
        Assert.Equal(["connected", "disconnected 1006", "badMessage Bad"], events);

        // The dropped connection is retried once however often ConnectAsync ran.
        await module.Listener!.Value.Disconnected(1006);
        // Three connects: the two from Initialize with autoConnect and ConnectAsync, plus one
        // retry after the drop.
        Assert.Equal(3, module.Calls.Count(c => c == "connect"));
    }
}
