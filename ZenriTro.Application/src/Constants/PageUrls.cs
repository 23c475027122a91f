/*
 * Collects the app's route strings and two external support links. Routes are plain strings: most
 * begin with './', some begin with '/', and the support entries are absolute https links rather
 * than app routes.
 */
namespace ZenriTro.Application.Constants
{
    public static class PageUrls
    {
        public const string ROOT = "/";
        // Common
        public const string PORTFOLIO = "./portfolio";
        /// <summary>
        /// The {id} segment stays literal text in this constant; nothing here fills it in.
        /// </summary>
        public const string PORTFOLIO_DETAILS = "./portfolio/{id}";
        public const string EVENTS = "./events";

        public const string SCAN = "./scan";
        public const string OFFERS = "/offers";

        public const string SIGN_IN = "/sign-in";

        // Transaction
        public const string WALLET_SEND = "./wallets/send";
        public const string TRANSACTION_CONFIRM = "./transaction/confirm";
        /// <summary>
        /// Appends the confirm type as a query value by its enum name, so Xrp gives
        /// ./transaction/confirm?type=Xrp and WC gives ./transaction/confirm?type=WC.
        /// </summary>
        public static string TransactionConfirmWithParameters(Enums.TransactionConfirmTypes type)
            => TRANSACTION_CONFIRM + $"?type={type}";
        public const string TRANSACTION_COMPLETE = "./transaction/complete";

        // Settings
        public const string SETTINGS = "./settings";
        public const string SETTINGS_ACCOUNT = "./settings/account";
        /// <summary>
        /// Creating a wallet routes under ./settings/wallets, while editing it routes under
        /// ./settings/account.
        /// </summary>
        public const string SETTINGS_ACCOUNT_NEW = "./settings/wallets/new";
        public const string SETTINGS_ACCOUNT_EDIT = "./settings/account/edit";
        public const string SETTINGS_ACCOUNT_FOLDER = "./settings/account/folder";
        /// <summary>
        /// Security routes begin with '/' rather than './'.
        /// </summary>
        public const string SETTINGS_SECURITY_CHANGE_PASSWORD = "/settings/security/change-password";
        public const string SETTINGS_SECURITY_AUTO_LOCK = "/settings/security/auto-lock";
        public const string SETTINGS_SECURITY_WALLET_CONNECT = "/settings/security/wallet-connect";
        public const string SETTINGS_SERVERS_WIZARD = "./settings/servers/wizard";
        public const string SETTINGS_DEBUG_LOGS = "./settings/debug/logs";
        public const string RULES = "./rules";
        public const string ABOUT = "./settings/about";
        public const string TERMS = "./settings/terms";
        public const string PRIVATE_POLICY = "./settings/private-policy";
        public const string DISCLAIMER = "./settings/disclaimer";

        public const string DEEP_LINK = "/deeplink";

        /// <summary>
        /// Support entries point outside the app, unlike every other constant here.
        /// </summary>
        public const string SUPPORT = "https://t.me/example_wallet_support";
        public const string SUPPORT_TG_CHAT_LINK = "https://t.me/example_wallet_chat/3";
    }
}
