// Local stand-in for the WalletConnect SDK and relay: the wallet client, paired with local dApps through the in-process relay.
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Reown.Core;
using Reown.Core.Common;
using Reown.Core.Controllers;
using Reown.Core.Network.Models;
using Reown.Sign;
using Reown.Sign.Models;
using Reown.Sign.Models.Engine.Events;

namespace Reown.WalletKit;

public class WalletKitEngine
{
    public SignClient SignClient { get; } = new();
}

/// <summary>
/// Keeps the sessions it approved in memory and in the core's storage (key "sessions"), and reloads
/// them on Init.
/// </summary>
public class WalletKitClient : IDisposable
{
    private const string SessionsKey = "sessions";

    private readonly Dictionary<string, Session> sessions = new();
    private readonly ConcurrentDictionary<long, LocalDapp> proposals = new();

    private WalletKitClient(CoreClient core, Metadata metadata, string name)
    {
        CoreClient = core;
        Metadata = metadata;
        Name = name;
    }

    public CoreClient CoreClient { get; }
    public Metadata Metadata { get; }
    public string Name { get; }
    public WalletKitEngine Engine { get; } = new();

    /// <summary>A copy, so callers may drop sessions while enumerating it.</summary>
    public IDictionary<string, Session> ActiveSessions
    {
        get
        {
            lock (sessions) return new Dictionary<string, Session>(sessions);
        }
    }

    public event EventHandler<SessionProposalEvent> SessionProposed;
    public event EventHandler<Session> SessionConnected;
    public event EventHandler<Session> SessionExpired;
    public event EventHandler<Exception> SessionConnectionErrored;
    public event EventHandler<SessionEvent> SessionDeleted;
    public event EventHandler<SessionEvent> SessionExtended;
    public event EventHandler<SessionEvent> SessionPinged;
    public event EventHandler<SessionUpdateEvent> SessionUpdated;

    public static async Task<WalletKitClient> Init(CoreClient core, Metadata metadata, string name)
    {
        var client = new WalletKitClient(core, metadata, name);

        await core.Storage.Init();
        if (await core.Storage.HasItem(SessionsKey))
        {
            foreach (var session in await core.Storage.GetItem<Session[]>(SessionsKey))
            {
                client.sessions[session.Topic] = session;
                var dapp = LocalRelay.BySession(session.Topic);
                if (dapp != null) dapp.Wallet = client;
            }
        }

        core.Relayer.Connected();
        return client;
    }

    /// <summary>
    /// Takes wc:&lt;topic&gt;@2?relay-protocol=irn&amp;symKey=&lt;hex&gt;[&amp;expiryTimestamp=&lt;unix seconds&gt;]
    /// and raises SessionProposed with the proposal of the dApp waiting on that topic.
    /// </summary>
    public Task Pair(string uri)
    {
        // Unlike the Reown SDK, which subscribes to the pairing topic on the relay and gets the
        // proposal later as a relay message, this stub only pairs with a dApp already waiting in
        // the same process, and raises SessionProposed before the returned task completes.
        var match = Regex.Match(uri ?? string.Empty, "^wc:([0-9a-fA-F]{64})@2\\?(.*)$");
        if (!match.Success) throw new ArgumentException("Invalid pairing URI");

        var query = match.Groups[2].Value.Split('&')
            .Select(p => p.Split('=', 2))
            .ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : string.Empty);
        if (query.GetValueOrDefault("relay-protocol") != "irn") throw new ArgumentException("Unsupported relay protocol");
        if (!Regex.IsMatch(query.GetValueOrDefault("symKey") ?? string.Empty, "^[0-9a-fA-F]{64}$"))
            throw new ArgumentException("Invalid pairing key");
        if (query.TryGetValue("expiryTimestamp", out var expiry) && long.TryParse(expiry, out var seconds)
            && seconds < DateTimeOffset.UtcNow.ToUnixTimeSeconds())
            throw new ArgumentException("Pairing URI expired");

        var topic = match.Groups[1].Value.ToLowerInvariant();
        CoreClient.Pairing.Created(topic, uri);

        var dapp = LocalRelay.ByPairing(topic);
        if (dapp == null || dapp.Settled) throw new InvalidOperationException("No dApp waits on this pairing topic");
        if (!string.Equals(dapp.SymKey, query["symKey"], StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException("Pairing key does not match");

        proposals[dapp.Proposal.Id] = dapp;
        SessionProposed?.Invoke(this, new SessionProposalEvent { Id = dapp.Proposal.Id, Proposal = dapp.Proposal });
        return Task.CompletedTask;
    }

    public async Task<Session> ApproveSession(ProposalStruct proposal, params string[] accounts)
    {
        if (!proposals.TryRemove(proposal.Id, out var dapp)) throw new InvalidOperationException($"No pending proposal {proposal.Id}");

        var session = new Session
        {
            Topic = Hex.Random(32),
            PairingTopic = proposal.PairingTopic,
            Peer = proposal.Proposer,
            Namespaces = new Namespaces(proposal.RequiredNamespaces.Concat(proposal.OptionalNamespaces ?? []), accounts)
        };
        lock (sessions) sessions[session.Topic] = session;
        await Persist();

        dapp.Approved(session, this);
        Engine.SignClient.Approved(this, session);
        return session;
    }

    public Task RejectSession(ProposalStruct proposal, string reason)
    {
        if (!proposals.TryRemove(proposal.Id, out var dapp)) throw new InvalidOperationException($"No pending proposal {proposal.Id}");

        dapp.Rejected(new Error { Message = reason });
        Engine.SignClient.Rejected(this, new Session { PairingTopic = proposal.PairingTopic, Peer = proposal.Proposer, Namespaces = new() });
        return Task.CompletedTask;
    }

    public async Task DisconnectSession(string topic, Error reason)
    {
        if (!await Remove(topic)) throw new KeyNotFoundException($"No session with topic {topic}");
        LocalRelay.BySession(topic)?.Ended(reason);
    }

    private async Task<bool> Remove(string topic)
    {
        lock (sessions)
            if (!sessions.Remove(topic)) return false;
        await Persist();
        SessionDeleted?.Invoke(this, new SessionEvent { Topic = topic });
        return true;
    }

    private Task Persist()
    {
        Session[] all;
        lock (sessions) all = sessions.Values.ToArray();
        return CoreClient.Storage.SetItem(SessionsKey, all);
    }

    /// <summary>
    /// A request from a dApp on a session topic; unknown sessions and methods get an error reply.
    /// </summary>
    internal async Task Deliver(string topic, long id, string method, string paramsJson)
    {
        CoreClient.Relayer.Received(topic, new JObject
        {
            ["id"] = id, ["jsonrpc"] = "2.0", ["method"] = method, ["params"] = JToken.Parse(paramsJson)
        }.ToString(Formatting.None));

        bool known;
        lock (sessions) known = sessions.ContainsKey(topic);
        var handler = Engine.SignClient.Handler(method);

        if (!known)
            await CoreClient.MessageHandler.Reply(topic, id, null, new Error { Message = "Session not found" });
        else if (handler == null)
            await CoreClient.MessageHandler.Reply(topic, id, null, new Error { Message = $"Unsupported method {method}" });
        else
            await handler.Handle(CoreClient.MessageHandler, topic, id, method, paramsJson);
    }

    /// <summary>Leaves the sessions' dApps without a wallet until one loads them again.</summary>
    public void Dispose()
    {
        foreach (var topic in ActiveSessions.Keys)
        {
            var dapp = LocalRelay.BySession(topic);
            if (dapp?.Wallet == this) dapp.Wallet = null;
        }
    }
}
