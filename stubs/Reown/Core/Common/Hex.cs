// Local stand-in for the WalletConnect SDK and relay: random hex for topics and keys.
using System.Security.Cryptography;

namespace Reown.Core.Common;

public static class Hex
{
    public static string Random(int bytes) => Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();
}
