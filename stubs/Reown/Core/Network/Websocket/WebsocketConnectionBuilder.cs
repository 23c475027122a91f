// Local stand-in for the WalletConnect SDK and relay: the relay runs in process, so there is no socket to build.
namespace Reown.Core.Network.Websocket;

public class WebsocketConnectionBuilder
{
}
