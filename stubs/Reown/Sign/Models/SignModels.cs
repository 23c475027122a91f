// Local stand-in for the WalletConnect SDK and relay: proposals, sessions and their namespaces.
using Reown.Core;

namespace Reown.Sign.Models;

public struct ProposalStruct
{
    public long Id { get; set; }
    public string PairingTopic { get; set; }
    public RequiredNamespaces RequiredNamespaces { get; set; }
    public Dictionary<string, ProposedNamespace> OptionalNamespaces { get; set; }
    public Participant Proposer { get; set; }
}

public class Participant
{
    public Metadata Metadata { get; set; }
}

public class ProposedNamespace
{
    /// <summary>Null when the namespace key is itself the chain, e.g. "xrpl:0".</summary>
    public string[] Chains { get; set; }
    public string[] Methods { get; set; } = [];
    public string[] Events { get; set; } = [];
}

public class RequiredNamespaces : Dictionary<string, ProposedNamespace>
{
}

public class Namespace : ProposedNamespace
{
    public string[] Accounts { get; set; } = [];
}

public class Namespaces : Dictionary<string, Namespace>
{
    public Namespaces()
    {
    }

    public Namespaces(RequiredNamespaces requiredNamespaces) : this(requiredNamespaces, [])
    {
    }

    /// <summary>
    /// Joins proposed namespaces of the same key and gives each of their chains the accounts, as
    /// "chain:account".
    /// </summary>
    internal Namespaces(IEnumerable<KeyValuePair<string, ProposedNamespace>> proposed, string[] accounts)
    {
        foreach (var group in proposed.GroupBy(p => p.Key))
        {
            var chains = group.SelectMany(p => p.Value.Chains ?? [p.Key]).Distinct().ToArray();
            this[group.Key] = new Namespace
            {
                Chains = chains,
                Methods = group.SelectMany(p => p.Value.Methods ?? []).Distinct().ToArray(),
                Events = group.SelectMany(p => p.Value.Events ?? []).Distinct().ToArray(),
                Accounts = chains.SelectMany(c => accounts.Select(a => $"{c}:{a}")).ToArray()
            };
        }
    }
}

public class Session
{
    public string Topic { get; set; }
    public string PairingTopic { get; set; }
    public Participant Peer { get; set; }
    public Namespaces Namespaces { get; set; }
}
