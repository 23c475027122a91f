/*
 * Describes one offer: its flags, sequence, the two currency sides, quality and an optional
 * expiration.
 */
using System;
using ZenriTro.Application.Dtos.Currency;
using Wallet.Ex.XRPL.Models.Transactions;

using static Wallet.Ex.XRPL.Models.Transactions.OfferFlags;

namespace ZenriTro.Application.Dtos.Offers
{
    public class OfferDetailsDto
    {
        public OfferFlags Flags { get; set; }
        public uint Sequence { get; set; }
        public XrpCurrencyDto TakerGets { get; set; }
        public XrpCurrencyDto TakerPays { get; set; }
        public decimal Quality { get; set; }
        public DateTime? Expiration { get; set; }

        /// <summary>
        /// True when the lsfSell bit is present in Flags, as checked by Enum.HasFlag.
        /// </summary>
        public bool IsSellOffer => Flags.HasFlag(lsfSell);
    }
}
