namespace ZenriTro.Application.Enums
{
    public enum TransactionServiceTypes
    {
        /// <summary>
        /// Starts at 1, so a default 0 does not match any service.
        /// </summary>
        Xrp = 1,
        WalletConnect = 2,
        /// <summary>
        /// A transaction a connected dApp asks to sign.
        /// </summary>
        WalletConnection = 3,
    }
}
