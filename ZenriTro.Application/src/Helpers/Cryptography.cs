using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace ZenriTro.Application.Helpers;

/// <summary>
/// Hashes and the cipher through BouncyCastle, since the framework's MD5 and AES are unsupported in
/// the browser.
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
    /// PBKDF2-SHA256 of the UTF-8 passcode under the hex salt. Only its SHA-256 is stored
    /// (PasscodeHash); the derived bytes are the key that the wallets' key is stored under.
    /// </summary>
    public static byte[] PasscodeKey(string value, string salt)
    {
        var generator = new Pkcs5S2ParametersGenerator(new Sha256Digest());
        generator.Init(Encoding.UTF8.GetBytes(value), Convert.FromHexString(salt), PasscodeIterations);
        return ((KeyParameter)generator.GenerateDerivedMacParameters(256)).GetKey();
    }

    /// <summary>
    /// "salt$hash" in lower-case hex, the hash being the SHA-256 of the passcode's key.
    /// </summary>
    public static string PasscodeHash(byte[] passcodeKey, string salt) =>
        salt + "$" + Convert.ToHexString(SHA256.HashData(passcodeKey)).ToLowerInvariant();

    /// <summary>
    /// A new random 16-byte salt in lower-case hex.
    /// </summary>
    public static string NewSalt() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    /// <summary>
    /// AES-256-GCM of the UTF-8 text under the 32-byte key (BouncyCastle, as the framework has no
    /// AES in the browser): base64 of a random 12-byte nonce followed by the sealed text.
    /// </summary>
    public static string Encrypt(string value, byte[] key)
    {
        var nonce = RandomNumberGenerator.GetBytes(12);
        return Convert.ToBase64String([.. nonce, .. Seal(true, key, nonce, Encoding.UTF8.GetBytes(value))]);
    }

    /// <summary>
    /// Opens what Encrypt made; a wrong key or altered text throws InvalidCipherTextException.
    /// </summary>
    public static string Decrypt(string value, byte[] key)
    {
        var data = Convert.FromBase64String(value);
        return Encoding.UTF8.GetString(Seal(false, key, data[..12], data[12..]));
    }

    private static byte[] Seal(bool encrypt, byte[] key, byte[] nonce, byte[] input)
    {
        var cipher = new GcmBlockCipher(new AesEngine());
        cipher.Init(encrypt, new AeadParameters(new KeyParameter(key), 128, nonce));
        var output = new byte[cipher.GetOutputSize(input.Length)];
        cipher.DoFinal(output, cipher.ProcessBytes(input, 0, input.Length, output, 0));
        return output;
    }
}
