// Local stand-in for the WalletConnect SDK and relay: the sign client, its request handlers and address defaults.
using System.Collections.Concurrent;
using System.Reflection;
using Newtonsoft.Json;
using Reown.Core.Controllers;
using Reown.Core.Models.MessageHandler;
using Reown.Core.Models.Pairing;
using Reown.Core.Network.Models;
using Reown.Sign.Models;

namespace Reown.Sign;

public class SignClient
{
    private readonly ConcurrentDictionary<string, IRequestHandler> handlers = new();

    public event EventHandler<PairingEvent> PairingDeleted;
    public event EventHandler<Session> SessionRejected;
    public event EventHandler<Session> SessionApproved;

    public AddressProvider AddressProvider { get; } = new();

    /// <summary>
    /// One handler per request type, named by its RpcMethod attribute; every call gives the same one.
    /// </summary>
    public SessionRequestEventHandler<T, TR> SessionRequestEvents<T, TR>()
    {
        var method = typeof(T).GetCustomAttribute<RpcMethodAttribute>()?.MethodName
                     ?? throw new ArgumentException($"{typeof(T).Name} has no RpcMethod attribute");
        return (SessionRequestEventHandler<T, TR>)handlers.GetOrAdd(method, _ => new SessionRequestEventHandler<T, TR>());
    }

    internal IRequestHandler Handler(string method) => handlers.TryGetValue(method, out var handler) ? handler : null;

    internal void Approved(object sender, Session session) => SessionApproved?.Invoke(sender, session);

    internal void Rejected(object sender, Session session) => SessionRejected?.Invoke(sender, session);
}

/// <summary>Nothing to load: the in-process relay has no remote address book.</summary>
public class AddressProvider
{
    public Task LoadDefaultsAsync() => Task.CompletedTask;
}

internal interface IRequestHandler
{
    Task Handle(MessageHandler messages, string topic, long id, string method, string paramsJson);
}

public class SessionRequestEventHandler<T, TR> : IRequestHandler
{
    public event Func<RequestEventArgs<T, TR>, Task> OnRequest;

    /// <summary>
    /// Reads the params as they come over the wire (Newtonsoft, so the type's converters run), lets
    /// the subscribers see the request, then replies if they set Error or Response; otherwise the
    /// request stays pending for a later reply through the message handler.
    /// </summary>
    async Task IRequestHandler.Handle(MessageHandler messages, string topic, long id, string method, string paramsJson)
    {
        if (OnRequest == null)
        {
            await messages.SendError<T, TR>(id, topic, new Error { Message = $"Unsupported method {method}" });
            return;
        }

        var e = new RequestEventArgs<T, TR> { Topic = topic };
        try
        {
            e.Request = new JsonRpcRequest<T> { Id = id, Method = method, Params = JsonConvert.DeserializeObject<T>(paramsJson) };
        }
        catch (Exception exc)
        {
            await messages.SendError<T, TR>(id, topic, new Error { Message = exc.Message });
            return;
        }

        foreach (var handler in OnRequest.GetInvocationList().Cast<Func<RequestEventArgs<T, TR>, Task>>())
            await handler(e);

        if (e.Error != null)
            await messages.SendError<T, TR>(id, topic, e.Error);
        else if (e.Response != null)
            await messages.SendResult<T, TR>(id, topic, e.Response);
    }
}
