using XRPL_Helper;

namespace Wallet.Ex.XRPL.Models;

/// <summary>
/// Holds key material for one account; the seed, mnemonic and private key each allow signing.
/// </summary>
public class XrplWallet
{
    /// <summary>
    ///     Base58 encoding of the classic address.
    /// </summary>
    public string ClassicAddress { get; set; }
    
    
    /// <summary>
    ///     The seed that directly derives a key pair.
    ///     An account's master key pair and regular key pairs can all be derived from a single seed value.
    /// </summary>
    public string Seed { get; set; }
    
    /// <summary>
    ///     A 12, 15, 18, 21, or 24-word mnemonic that represents an alternative encoding of the account's master seed.
    /// </summary>
    public string? Mnemonic { get; set; }

    /// <summary>
    ///     Representation of the account's family seed for Xumm-generated numbers.
    ///     Compatible with Tangem wallets.
    /// </summary>
    public string? XummNumbers { get; set; }

    /// <summary>
    ///     The key type that this wallets keypair uses for signing.
    /// </summary>
    public string? Algorithm { get; set; }
    
    /// <summary>
    ///     Derivation path for getting the keypair used if an HD wallet.
    /// </summary>
    public string? DerivationPath { get; set; }
    /// <summary>
    /// Public and private keys are stored as strings; their encoding is set by whoever fills them
    /// in.
    /// </summary>
    public string PublicKey { get; set; }
    public string PrivateKey { get; set; }
}
