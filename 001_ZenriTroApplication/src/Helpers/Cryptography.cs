using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;

namespace ZenriTro.Application.Helpers;

/// <summary>
/// Hashes through BouncyCastle, since the framework's MD5 is unsupported in the browser.
/// </summary>
public static class Cryptography
{
    /// <summary>
    /// PBKDF2 rounds for a passcode, few enough that a sign-in in the browser stays well under a
    /// second.
    /// </summary>
    private const int PasscodeIterations = 10000;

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

    /// <summary>
    /// Salted PBKDF2-SHA256 of the UTF-8 passcode as "salt$hash" in lower-case hex; a new random
    /// salt is drawn when none is given.
    /// </summary>
    public static string PasscodeHash(string value, string? salt = null)
    {
        salt ??= Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
        var generator = new Pkcs5S2ParametersGenerator(new Sha256Digest());
        generator.Init(Encoding.UTF8.GetBytes(value), Convert.FromHexString(salt), PasscodeIterations);
        var key = (KeyParameter)generator.GenerateDerivedMacParameters(256);
        return salt + "$" + Convert.ToHexString(key.GetKey()).ToLowerInvariant();
    }

    /// <summary>
    /// Checks a passcode against a stored PasscodeHash, or against the plain MD5 that earlier
    /// versions stored.
    /// </summary>
    public static bool PasscodeMatches(string value, string? stored) =>
        stored?.Split('$') is [var salt, _] ? PasscodeHash(value, salt) == stored : MD5(value) == stored;
}
