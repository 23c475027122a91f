// Local stand-in for the WalletConnect SDK and relay: the expirer's event data.
namespace Reown.Core.Models.Expirer;

public class ExpirerEventArgs : EventArgs
{
    public string Target { get; set; }
    public long Expiry { get; set; }
}
