using System.Text;
using Org.BouncyCastle.Crypto.Digests;

namespace ZenriTro.Application.Helpers;

/// <summary>
/// Hashes through BouncyCastle, since the framework's MD5 is unsupported in the browser.
/// </summary>
public static class Cryptography
{
    /// <summary>
    /// Lower-case hex MD5 of the UTF-8 text.
    /// </summary>
    public static string MD5(string value)
    {
        var digest = new MD5Digest();
        byte[] input = Encoding.UTF8.GetBytes(value);
        digest.BlockUpdate(input, 0, input.Length);
        byte[] hash = new byte[digest.GetDigestSize()];
        digest.DoFinal(hash, 0);
        return Convert.ToHexString(hash).ToLowerInvariant();
    }
}
