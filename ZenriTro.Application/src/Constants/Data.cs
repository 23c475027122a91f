using ZenriTro.Application.Dtos.Algorithm;
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Language;
using ZenriTro.Application.Dtos.Settings;
using ZenriTro.Application.Dtos.Transactions;
using ZenriTro.Application.Enums;

namespace ZenriTro.Application.Constants
{
    /// <summary>
    /// Fixed choices offered by the settings and wallet pages.
    /// </summary>
    public static class Data
    {
        /// <summary>
        /// Codes are lower case, as the first-run default "usd" is stored.
        /// </summary>
        public static readonly IEnumerable<CurrencyDto> Currencies =
        [
            new CurrencyDto("usd", "US Dollar"),
            new CurrencyDto("eur", "Euro"),
        ];

        public static readonly IEnumerable<LanguageDto> Languages =
        [
            new LanguageDto("en", "English"),
        ];

        /// <summary>
        /// Values are seconds, as AuthService adds them to the lock time.
        /// </summary>
        public static readonly IEnumerable<AutoLockDto> AutoLocks =
        [
            new AutoLockDto("Immediately", 0, false),
            new AutoLockDto("1 minute", 60, false),
            new AutoLockDto("5 minutes", 300, false),
            new AutoLockDto("15 minutes", 900, false),
            new AutoLockDto("1 hour", 3600, false),
        ];

        /// <summary>
        /// Ids are the algorithm names xrpl.js takes and reports.
        /// </summary>
        public static readonly IEnumerable<AlgorithmDto> Algorithms =
        [
            new AlgorithmDto { Id = "ed25519", Name = "Ed25519" },
            new AlgorithmDto { Id = "ecdsa-secp256k1", Name = "secp256k1" },
        ];

        /// <summary>
        /// Amounts are XRP. Auto carries 0, which leaves the fee to autofill.
        /// </summary>
        public static readonly TransactionFeeDto[] TransactionFees =
        [
            new TransactionFeeDto(TransactionFeeTypes.Auto, "Auto", 0m),
            new TransactionFeeDto(TransactionFeeTypes.Low, "Low", 0.00001m),
            new TransactionFeeDto(TransactionFeeTypes.Medium, "Medium", 0.00005m),
            new TransactionFeeDto(TransactionFeeTypes.High, "High", 0.0001m),
        ];
    }
}
