/*
 * Describes an offer for OfferSetAsync: the currency to get, the currency to pay, and an optional
 * sequence, flags and expiration.
 */
using ZenriTro.Application.Dtos.Currency;
using Wallet.Ex.XRPL.Models.Transactions;

namespace ZenriTro.Application.Commands.Transactions
{
    public class TransactionOfferSetCommand
    {
        public uint? OfferSequence { get; set; }

        public OfferCreateFlags? Flags { get; set; }

        public DateTime? Expiration { get; set; }

        /// <summary>
        /// Both currency DTOs start as null!, so callers must assign them.
        /// </summary>
        public XrpCurrencyDto TokenGet { get; set; } = null!;

        public XrpCurrencyDto TokenPay { get; set; } = null!;
    }
}
