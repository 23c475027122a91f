// Local stand-in for the WalletConnect SDK and relay: the core's pairing, expirer, relayer and message handler.
using Newtonsoft.Json;
using Reown.Core.Models.Expirer;
using Reown.Core.Models.Pairing;
using Reown.Core.Models.Relay;
using Reown.Core.Network.Models;

namespace Reown.Core.Controllers;

public class Pairing(CoreClient coreClient)
{
    public CoreClient CoreClient { get; } = coreClient;

    public event EventHandler<PairingCreatedEventArgs> PairingCreated;
    public event EventHandler<PairingEvent> PairingDeleted;
    public event EventHandler<PairingEvent> PairingExpired;
    public event EventHandler<PairingEvent> PairingPinged;

    internal void Created(string topic, string uri) =>
        PairingCreated?.Invoke(this, new PairingCreatedEventArgs { Topic = topic, Uri = uri });
}

/// <summary>Pairings and sessions here do not expire, so these events are never raised.</summary>
public class Expirer
{
    public event EventHandler<ExpirerEventArgs> Expired;
    public event EventHandler<ExpirerEventArgs> Created;
    public event EventHandler<ExpirerEventArgs> Deleted;
    public event EventHandler Sync;
}

/// <summary>The in-process relay is connected from the start and never drops.</summary>
public class Relayer
{
    public event EventHandler OnConnected;
    public event EventHandler OnDisconnected;
    public event EventHandler OnTransportClosed;
    public event EventHandler OnConnectionStalled;
    public event EventHandler<Exception> OnErrored;
    public event EventHandler<MessageEvent> OnMessageReceived;

    internal void Connected() => OnConnected?.Invoke(this, EventArgs.Empty);

    internal void Received(string topic, string message) =>
        OnMessageReceived?.Invoke(this, new MessageEvent { Topic = topic, Message = message });
}

/// <summary>
/// Sends the one reply a pending request gets to the dApp on the session topic.
/// </summary>
public class MessageHandler
{
    public Task SendResult<T, TR>(long id, string topic, TR result) => Reply(topic, id, JsonConvert.SerializeObject(result), null);

    public Task SendError<T, TR>(long id, string topic, Error error) => Reply(topic, id, null, error);

    internal Task Reply(string topic, long id, string result, Error error)
    {
        var dapp = LocalRelay.BySession(topic) ?? throw new InvalidOperationException($"No peer on topic {topic}");
        dapp.Reply(id, result, error);
        return Task.CompletedTask;
    }
}
