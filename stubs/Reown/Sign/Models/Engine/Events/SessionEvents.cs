// Local stand-in for the WalletConnect SDK and relay: session event data.
using Reown.Sign.Models;

namespace Reown.Sign.Models.Engine.Events;

public class SessionProposalEvent
{
    public long Id { get; set; }
    public ProposalStruct Proposal { get; set; }
}

public class SessionEvent
{
    public long Id { get; set; }
    public string Topic { get; set; }
}

public class SessionUpdateEvent : SessionEvent
{
    public Namespaces Namespaces { get; set; }
}
