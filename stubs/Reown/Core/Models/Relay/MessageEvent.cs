// Local stand-in for the WalletConnect SDK and relay: a message delivered by the relay.
namespace Reown.Core.Models.Relay;

public class MessageEvent
{
    public string Topic { get; set; }
    public string Message { get; set; }
}
