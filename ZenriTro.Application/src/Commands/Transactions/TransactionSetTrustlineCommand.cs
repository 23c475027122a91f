namespace ZenriTro.Application.Commands.Transactions
{
    public sealed class TransactionSetTrustlineCommand
    {
        /// <summary>
        /// Wallet address.
        /// </summary>
        public string Issuer { get; set; }

        public string Token { get; set; }

        /// <summary>
        /// Limit is a double here; converting to decimal elsewhere can round the value.
        /// </summary>
        public double Limit { get; set; }

        /// <summary>
        /// Direct rippling, default false.
        /// If set to true, trust lines shouldn't be rippled, default false.
        /// </summary>
        public bool NoRipple { get; set; } = false;
    }
}
