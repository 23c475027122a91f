namespace ZenriTro.Domain.Enums
{
    /// <summary>
    /// Stored as numbers, so reordering or renumbering changes the meaning of saved wallets.
    /// </summary>
    public enum AccountKeyType{
            None = 0,
            Seed = 1,
            XummNumbers = 2,
            Mnemonic = 3,
            /// <summary>
            /// Names the wallet pages store for a family seed (imported, or derived from secret
            /// numbers) and for a generated secret; each is a seed.
            /// </summary>
            Family = Seed,
            Secret = Seed
        }
}
