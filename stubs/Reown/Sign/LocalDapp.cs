// Local stand-in for the WalletConnect SDK and relay: the dApp side, for tests and tries, in process and from a page
// script through DotNet.invokeMethodAsync('Reown', ...).
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.JSInterop;
using Reown.Core;
using Reown.Core.Common;
using Reown.Core.Controllers;
using Reown.Core.Network.Models;
using Reown.Sign.Models;
using Reown.WalletKit;

namespace Reown.Sign;

/// <summary>
/// A dApp that offers one pairing URI with its proposal, then holds the session the wallet approves:
/// it sends requests on it and waits for their replies.
/// </summary>
public sealed class LocalDapp
{
    private static long lastId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000;

    private readonly TaskCompletionSource<Session> session = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private readonly ConcurrentDictionary<long, TaskCompletionSource<string>> pending = new();

    private LocalDapp(RequiredNamespaces requiredNamespaces, Dictionary<string, ProposedNamespace> optionalNamespaces, Metadata metadata,
        string pairingTopic, string symKey)
    {
        PairingTopic = pairingTopic ?? Hex.Random(32);
        SymKey = symKey ?? Hex.Random(32);
        Proposal = new ProposalStruct
        {
            Id = NextId(),
            PairingTopic = PairingTopic,
            RequiredNamespaces = requiredNamespaces ?? new(),
            OptionalNamespaces = optionalNamespaces ?? new(),
            Proposer = new Participant { Metadata = metadata }
        };
        Uri = $"wc:{PairingTopic}@2?relay-protocol=irn&symKey={SymKey}&expiryTimestamp={DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 300}";
    }

    public string PairingTopic { get; }
    public string SymKey { get; }
    public string Uri { get; }
    public ProposalStruct Proposal { get; }
    public string SessionTopic { get; private set; }
    /// <summary>True once the wallet approved or rejected the proposal.</summary>
    public bool Settled => session.Task.IsCompleted;
    internal WalletKitClient Wallet { get; set; }

    /// <summary>A dApp on a new pairing topic and key, or on the ones given (a link made before the dApp).</summary>
    public static LocalDapp Create(RequiredNamespaces requiredNamespaces, Dictionary<string, ProposedNamespace> optionalNamespaces, Metadata metadata,
        string pairingTopic = null, string symKey = null)
    {
        var dapp = new LocalDapp(requiredNamespaces, optionalNamespaces, metadata, pairingTopic, symKey);
        LocalRelay.Offer(dapp);
        return dapp;
    }

    /// <summary>The approved session; fails with the wallet's reason when it rejects.</summary>
    public Task<Session> WaitForSessionAsync() => session.Task;

    /// <summary>The reply's JSON; fails with the wallet's error message.</summary>
    public async Task<string> RequestAsync(string method, string paramsJson)
    {
        var wallet = Wallet ?? throw new InvalidOperationException("No wallet holds a session with this dApp");
        var id = NextId();
        var reply = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
        pending[id] = reply;
        await wallet.Deliver(SessionTopic, id, method, paramsJson);
        return await reply.Task;
    }

    internal void Approved(Session approved, WalletKitClient wallet)
    {
        SessionTopic = approved.Topic;
        Wallet = wallet;
        LocalRelay.Bind(approved.Topic, this);
        session.TrySetResult(approved);
    }

    internal void Rejected(Error reason) => session.TrySetException(new InvalidOperationException(reason.Message));

    /// <summary>The session is gone: requests still waiting fail with the reason.</summary>
    internal void Ended(Error reason)
    {
        LocalRelay.Unbind(SessionTopic);
        Wallet = null;
        foreach (var id in pending.Keys)
            if (pending.TryRemove(id, out var reply)) reply.TrySetException(new InvalidOperationException(reason.Message));
    }

    internal void Reply(long id, string result, Error error)
    {
        if (!pending.TryRemove(id, out var reply)) throw new InvalidOperationException($"No pending request {id}");
        if (error != null) reply.SetException(new InvalidOperationException(error.Message));
        else reply.SetResult(result);
    }

    private static long NextId() => Interlocked.Increment(ref lastId);

    // Page script calls. A dApp is named by its pairing topic; outcomes come back as { result, error }.

    [JSInvokable]
    public static DappPairing CreatePairing(RequiredNamespaces requiredNamespaces, Dictionary<string, ProposedNamespace> optionalNamespaces, Metadata metadata)
    {
        var dapp = Create(requiredNamespaces, optionalNamespaces, metadata);
        return new DappPairing(dapp.PairingTopic, dapp.Uri);
    }

    /// <summary>A dApp waiting on the pairing topic and key of a link the page was opened with.</summary>
    [JSInvokable]
    public static DappPairing CreatePairingOn(string pairingTopic, string symKey, RequiredNamespaces requiredNamespaces,
        Dictionary<string, ProposedNamespace> optionalNamespaces, Metadata metadata)
    {
        var dapp = Create(requiredNamespaces, optionalNamespaces, metadata, pairingTopic.ToLowerInvariant(), symKey);
        return new DappPairing(dapp.PairingTopic, dapp.Uri);
    }

    /// <summary>Result: the session (topic, pairingTopic, peer, namespaces with accounts).</summary>
    [JSInvokable]
    public static Task<DappOutcome> WaitForSession(string pairingTopic) =>
        Outcome(async () => (object)await Find(pairingTopic).WaitForSessionAsync());

    /// <summary>Sends xrpl_signTransaction with this tx_json. Result: the reply, e.g. { tx_json }.</summary>
    [JSInvokable]
    public static Task<DappOutcome> SignTransaction(string pairingTopic, JsonElement txJson) =>
        Outcome(async () =>
        {
            var reply = await Find(pairingTopic).RequestAsync("xrpl_signTransaction",
                JsonSerializer.Serialize(new Dictionary<string, JsonElement> { ["tx_json"] = txJson }));
            return JsonDocument.Parse(reply).RootElement;
        });

    private static LocalDapp Find(string pairingTopic) =>
        LocalRelay.ByPairing(pairingTopic) ?? throw new InvalidOperationException($"No local dApp {pairingTopic}");

    private static async Task<DappOutcome> Outcome(Func<Task<object>> run)
    {
        try
        {
            return new DappOutcome(await run(), null);
        }
        catch (Exception e)
        {
            return new DappOutcome(null, e.Message);
        }
    }
}

public sealed record DappPairing(string Topic, string Uri);

public sealed record DappOutcome(object Result, string Error);
