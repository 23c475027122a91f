// Local stand-in for the WalletConnect SDK and relay: the relay, in process, joining local dApps with the wallet.
using System.Collections.Concurrent;
using Reown.Sign;

namespace Reown.Core.Controllers;

/// <summary>
/// Finds a local dApp by the pairing topic of its URI or by the topic of its session.
/// </summary>
internal static class LocalRelay
{
    private static readonly ConcurrentDictionary<string, LocalDapp> pairings = new();
    private static readonly ConcurrentDictionary<string, LocalDapp> sessions = new();

    public static void Offer(LocalDapp dapp) => pairings[dapp.PairingTopic] = dapp;

    public static LocalDapp ByPairing(string topic) => pairings.TryGetValue(topic, out var dapp) ? dapp : null;

    public static LocalDapp BySession(string topic) => topic != null && sessions.TryGetValue(topic, out var dapp) ? dapp : null;

    public static void Bind(string sessionTopic, LocalDapp dapp) => sessions[sessionTopic] = dapp;

    public static void Unbind(string sessionTopic) => sessions.TryRemove(sessionTopic, out _);
}
