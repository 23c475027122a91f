using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Transactions;

namespace XRPL_Helper.Extensions
{
	public static class BookOfferExtensions
	{
		/// <summary>
		/// Quality is TakerPays per TakerGets. An XRP TakerPays is counted in drops, so it is
		/// divided by 1,000,000. For example, quality 2500000 gives 2.5.
		/// </summary>
		public static decimal GetSellOfferPrice(this Offer offer)
		{
			if (offer.TakerPays.IsXrp() == false)
			{
				return (decimal)offer.Quality;
			}
			return ((decimal)offer.Quality / Currency.DropsPerXrp);
		}
		/// <summary>
		/// XRP-sided offers give XRP per token. For example, 10 XRP for 100 BTC gives 0.1.
		/// ValueAsXrp must be non-null and the token amount non-zero.
		/// </summary>
		public static decimal GetOfferRate(this LOOffer offer)
		{
			if (offer.TakerGets.IsXrp())
			{
				// WANT токены PAY xrp
				// 1) Указал что за 100 HUB продает 100 XRP, rate = 1
				// 2) покупает любой из кучи HUB, тратит 30 HUB
				return ((decimal)offer.TakerGets.ValueAsXrp / offer.TakerPays.ValueAsNumber);
			}
			else if (offer.TakerPays.IsXrp())
			{
				// WANT монеты PAY токены
				// 1) Указал что за 10 XRP продает 100 BTC, rate = 0.1;
				// 2) покупает любой из кучи BTC, тратит 30 BTC
				return ((decimal)offer.TakerPays.ValueAsXrp / offer.TakerGets.ValueAsNumber);
			}
			else
			{
				// WANT монеты PAY токены
				// 1) Указал что за 100 XCH продает 100 BTC, rate = 1;
				// 2) покупает любой из кучи BTC, тратит 30 BTC
				return (offer.TakerGets.ValueAsXrp ?? offer.TakerGets.ValueAsNumber) / (offer.TakerPays.ValueAsXrp ?? offer.TakerPays.ValueAsNumber);
			}
		}
		public static Offer Map(this LOOffer offer)
		{
			return new Offer()
			{
				Account = offer.Account,
				BookDirectory = offer.BookDirectory,
				BookNode = offer.BookNode,
				Expiration = offer.Expiration,
				Flags = offer.Flags,
				Index = offer.Index,
				LedgerEntryType = offer.LedgerEntryType,
				TakerPays = offer.TakerPays,
				TakerGets = offer.TakerGets,
				OwnerNode = offer.OwnerNode,
				PreviousTxnID = offer.PreviousTxnID,
				PreviousTxnLgrSeq = offer.PreviousTxnLgrSeq,
				Sequence = offer.Sequence,
			};
		}
	}
}
