/*
 * Input for PaymentAsync: the recipient and optional tag, the currency and its issuer, the amount,
 * the fee level, the sender and a memo.
 */
using ZenriTro.Application.Enums;

namespace ZenriTro.Application.Commands.Transactions
{
    public sealed class TransactionPaymentCommand
    {
        public string DestinationWallet { get; set; }

        public uint? DestinationTag { get; set; }

        public string CurrencyIssuer { get; set; }

        public string Currency { get; set; }

        public decimal? Amount { get; set; }

        /// <summary>
        /// Fee is a level, not an amount; Auto is the enum's zero value and so the default.
        /// </summary>
        public TransactionFeeTypes Fee { get; set; }

        public string SourceWalletAddress { get; set; }

        public string Memo { get; set; }
    }
}
