namespace ZenriTro.Application.Constants
{
    /// <summary>
    /// Keys for values kept only for the current session, used to hand context between pages.
    /// </summary>
    public static class SessionStorageKeys
    {
        public static string AddNewWallet = nameof(AddNewWallet);

        /// <summary>
        /// The key string is the member name as spelled, so correcting the spelling changes the
        /// stored key.
        /// </summary>
        public static string ShowAlghoritm = nameof(ShowAlghoritm);
        
        public static string ReadOnly = nameof(ReadOnly);

        public static string CallbackUrl = nameof(CallbackUrl);

        /// <summary>
        /// Контекст для перехода на страницу детализаци транзации (после подтверждения транзакции)
        /// </summary>
        public static string TransactionDetails = nameof(TransactionDetails);
        /// <summary>
        /// Результат транзакции
        /// </summary>
        public static string TransactionResult = nameof(TransactionResult);

    }
}
