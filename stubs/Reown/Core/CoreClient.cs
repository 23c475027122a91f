// Local stand-in for the WalletConnect SDK and relay: the core client and the app's metadata.
using Reown.Core.Controllers;
using Reown.Core.Models;
using Reown.Core.Storage;

namespace Reown.Core;

/// <summary>
/// Holds the sub-objects the wallet client raises its core events on and the storage it persists to.
/// </summary>
public class CoreClient
{
    public CoreClient(CoreOptions options)
    {
        Options = options;
        Storage = options.Storage;
        Pairing = new Pairing(this);
    }

    public CoreOptions Options { get; }
    public IKeyValueStorage Storage { get; }
    public Pairing Pairing { get; }
    public Expirer Expirer { get; } = new();
    public Relayer Relayer { get; } = new();
    public MessageHandler MessageHandler { get; } = new();
}

public class Metadata
{
    public string Name { get; set; }
    public string Description { get; set; }
    public string Url { get; set; }
    public string[] Icons { get; set; } = [];
}
