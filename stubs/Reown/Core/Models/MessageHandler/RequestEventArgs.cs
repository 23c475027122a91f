// Local stand-in for the WalletConnect SDK and relay: a request that reached the wallet, and its answer.
using Reown.Core.Network.Models;

namespace Reown.Core.Models.MessageHandler;

/// <summary>
/// Response or Error, when set by the handler or later through the message handler, is the reply.
/// </summary>
public class RequestEventArgs<T, TR>
{
    public string Topic { get; set; }
    public JsonRpcRequest<T> Request { get; set; }
    public TR Response { get; set; }
    public Error Error { get; set; }
}
