/*
 * Names the keys under which app settings and state are kept in local storage. Every key except
 * Sys is produced by nameof, so the stored key equals the field name, and renaming a field changes
 * the key that is read and written.
 */
namespace ZenriTro.Application.Constants
{
    public static class LocalStorageKeys
    {
        /// <summary>
        /// Sys is the only key given as a literal instead of its field name.
        /// </summary>
        public static string Sys = "_sys";

        public static string ServerId = nameof(ServerId);
        
        public static string WalletId = nameof(WalletId);

        public static string WalletCache = nameof(WalletCache);

        public static string Language = nameof(Language);

        public static string Currency = nameof(Currency);

        public static string HideBalance = nameof(HideBalance);

        public static string BiometricAuthentication = nameof(BiometricAuthentication);

        public static string EraseData = nameof(EraseData);

        public static string Password = nameof(Password);

        public static string PasswordErrorCount = nameof(PasswordErrorCount);

        /// <summary>
        /// The wallets' key, encrypted under the passcode's key.
        /// </summary>
        public static string WalletKey = nameof(WalletKey);

        public static string AutoLock = nameof(AutoLock);

        public static string DefaultTransactionFeeType = nameof(DefaultTransactionFeeType);
    }
}
