namespace ZenriTro.Application.Commands.Transactions
{
    /// <summary>
    /// Limit here is decimal, while TransactionSetTrustlineCommand uses double for the same value.
    /// </summary>
    public sealed class TransactionEditTrustlineCommand
    {
        /// <summary>
        /// Wallet address.
        /// </summary>
        public string Issuer { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// Trust line limit for Token from Issuer.
        /// </summary>
        public decimal Limit { get; set; }

        /// <summary>
        /// Direct rippling, default false.
        /// If set to true, trust lines shouldn't be rippled, default false.
        /// </summary>
        public bool NoRipple { get; set; } = false;
    }
}
