// Local stand-in for the WalletConnect SDK and relay: the options a core client is built from.
using Reown.Core.Network.Websocket;
using Reown.Core.Storage;

namespace Reown.Core.Models;

public class CoreOptions
{
    /// <summary>Not used: the in-process relay needs no project.</summary>
    public string ProjectId { get; set; }
    public string Name { get; set; }
    public WebsocketConnectionBuilder ConnectionBuilder { get; set; }
    public IKeyValueStorage Storage { get; set; }
}
