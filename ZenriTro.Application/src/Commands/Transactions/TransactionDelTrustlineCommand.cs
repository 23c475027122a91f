/*
 * Names a trust line to delete by its issuer address and token code.
 */
namespace ZenriTro.Application.Commands.Transactions
{
    public class TransactionDelTrustlineCommand
    {
        /// <summary>
        /// Wallet address.
        /// </summary>
        public string Issuer { get; set; } = null!;

        /// <summary>
        /// The null! initializer only silences nullability warnings, so callers must set Token.
        /// </summary>
        public string Token { get; set; } = null!;
    }
}
