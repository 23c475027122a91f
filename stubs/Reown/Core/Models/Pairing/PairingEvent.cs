// Local stand-in for the WalletConnect SDK and relay: pairing event data.
namespace Reown.Core.Models.Pairing;

public class PairingEvent
{
    public long Id { get; set; }
    public string Topic { get; set; }
}

public class PairingCreatedEventArgs : EventArgs
{
    public string Topic { get; set; }
    public string Uri { get; set; }
}
