/*
 * Watches a transaction stream for one currency pair and raises events for offers in that book. A
 * caller builds it with the two sides of the pair, subscribes to the events, and passes each
 * stream message to OnTransaction. Unvalidated OfferCreate transactions raise only a preliminary
 * event. Validated OfferCreate transactions are scanned node by node for offers that were created,
 * deleted or modified. Dispose detaches every handler.
 */
using System.Threading.Tasks;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Ledger;
using Wallet.Ex.XRPL.Models.Transactions;
using XRPL_Helper.Extensions;
using Wallet.Ex.XRPL.Subscribe;
using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Subscriptions;

namespace XRPL_Helper.Subscribe
{
	public class XrplBookNotifier
	{
		public event OnOfferCancelResponse OnOfferCancel;//Оффер был отменен по собственной инициативе
		public event OnOfferCancelInCreateResponse OnOfferCancelInCreate;//Оффер был отменен при добавлении сам по себе на идеальный обмен
		public event OnOfferCreateResponse OnOfferCreate;//Был создан новый оффер
		public event OnNotValidatedOfferCreateResponse OnNotValidatedOfferCreate;//Только что был создан новый оффер и еще не прошел проверку на сервере
		public event OnOfferFilledResponse OnOfferFilled;//Реализация оффера (полная)
		public event OnOfferPartialFilledResponse OnOfferPartialFilled;//Реализация оффера (не полная)
		public event OnHistoryChanged OnHistory;
		public event OnMessageReceived OnMessage;
		/// <summary>
		/// The XRP branches of CurrentPairOffer apply only when one of these two sides has a null
		/// Issuer.
		/// </summary>
		private readonly Wallet.Ex.XRPL.Models.Common.Common.IssuedCurrency _Pay;
		private readonly Wallet.Ex.XRPL.Models.Common.Common.IssuedCurrency _Get;
        public XrplBookNotifier(Wallet.Ex.XRPL.Models.Common.Common.IssuedCurrency Pay, Wallet.Ex.XRPL.Models.Common.Common.IssuedCurrency Get )
        {
			_Pay = Pay;
			_Get = Get;
        }
		/// <summary>
		/// Clearing the events drops every subscriber reference. Later OnTransaction calls still
		/// run but raise nothing.
		/// </summary>
		public void Dispose()
		{
			OnOfferCancel = null;
			OnOfferCancelInCreate = null;
            OnOfferCreate = null;
			OnNotValidatedOfferCreate = null;
			OnOfferFilled = null;
			OnOfferPartialFilled = null;
			OnHistory = null;
			OnMessage = null;
		}
		/// <summary>
		/// True when the offer trades the configured pair in either direction, or when one
		/// configured side has no issuer and the offer has an XRP leg whose other leg matches a
		/// configured side. Example: with Pay as XRP (null issuer) and Get as USD from issuer A, an
		/// offer with TakerGets XRP and TakerPays USD.A matches, but TakerPays USD from issuer B
		/// does not.
		/// </summary>
		private bool CurrentPairOffer(LOOffer offer)
		{
			return (offer.TakerGets.CurrencyCode == _Get.Currency &&
				offer.TakerGets.Issuer == _Get.Issuer &&
				offer.TakerPays.CurrencyCode == _Pay.Currency &&
				offer.TakerPays.Issuer == _Pay.Issuer) ||

				(offer.TakerPays.CurrencyCode == _Get.Currency &&
				offer.TakerPays.Issuer == _Get.Issuer &&
				offer.TakerGets.CurrencyCode == _Pay.Currency &&
				offer.TakerGets.Issuer == _Pay.Issuer) ||

				(offer.TakerGets.IsXrp() &&
				((_Get.Issuer == null || _Pay.Issuer == null) &&
				((offer.TakerPays.CurrencyCode == _Pay.Currency && offer.TakerPays.Issuer == _Pay.Issuer) ||
				(offer.TakerPays.CurrencyCode == _Get.Currency && offer.TakerPays.Issuer == _Get.Issuer)))) ||

				(offer.TakerPays.IsXrp() &&
				((_Get.Issuer == null || _Pay.Issuer == null) &&
				((offer.TakerGets.CurrencyCode == _Pay.Currency && offer.TakerGets.Issuer == _Pay.Issuer) ||
				(offer.TakerGets.CurrencyCode == _Get.Currency && offer.TakerGets.Issuer == _Get.Issuer))));
		}
		/// <summary>
		/// The same test, applied to the amounts of an unvalidated OfferCreate transaction before
		/// any ledger node exists.
		/// </summary>
		private bool CurrentPairOffer(OfferCreateResponse offer)
		{
			return (offer.TakerGets.CurrencyCode == _Get.Currency &&
				offer.TakerGets.Issuer == _Get.Issuer &&
				offer.TakerPays.CurrencyCode == _Pay.Currency &&
				offer.TakerPays.Issuer == _Pay.Issuer) ||

				(offer.TakerPays.CurrencyCode == _Get.Currency &&
				offer.TakerPays.Issuer == _Get.Issuer &&
				offer.TakerGets.CurrencyCode == _Pay.Currency &&
				offer.TakerGets.Issuer == _Pay.Issuer) ||

				(offer.TakerGets.IsXrp() &&
				((_Get.Issuer == null || _Pay.Issuer == null) &&
				((offer.TakerPays.CurrencyCode == _Pay.Currency && offer.TakerPays.Issuer == _Pay.Issuer) ||
				(offer.TakerPays.CurrencyCode == _Get.Currency && offer.TakerPays.Issuer == _Get.Issuer)))) ||

				(offer.TakerPays.IsXrp() &&
				((_Get.Issuer == null || _Pay.Issuer == null) &&
				((offer.TakerGets.CurrencyCode == _Pay.Currency && offer.TakerGets.Issuer == _Pay.Issuer) ||
				(offer.TakerGets.CurrencyCode == _Get.Currency && offer.TakerGets.Issuer == _Get.Issuer))));
		}
		/// <summary>
		/// Handlers run synchronously on the caller's thread, and a completed task is returned on
		/// every path.
		/// </summary>
		public Task OnTransaction(TransactionStream Response)
		{
			// An unvalidated message raises at most OnNotValidatedOfferCreate, built from the
			// transaction through GetLOOffer, and never reaches the node scan.
			if(Response.Validated == false)
			{
				if (Response.Transaction is OfferCreateResponse offer) 
				{
					if(CurrentPairOffer(offer) == false)
						return Task.CompletedTask;
					var off = offer.GetLOOffer();
					OnNotValidatedOfferCreate?.Invoke(off);
				}
				return Task.CompletedTask;
			}

			// Cancels are reported without a pair check, so subscribers also receive cancels from
			// other books.
			if (Response.Transaction is OfferCancelResponse CancelOffer)
			{
				OnMessage?.Invoke($"Offer {CancelOffer.OfferSequence} cancelled");
				OnOfferCancel?.Invoke(CancelOffer);
				return Task.CompletedTask;
			}
			if (Response.Transaction is OfferCreateResponse OfferResponse)
			{
				// Each offer node is filtered on its own amounts, not on the transaction's pair, so
				// offers of this book consumed by an offer bridged through XRP are reported too.
				foreach (var Node in Response.Meta.AffectedNodes)
				{
					if (Node.CreatedNode != null && Node.CreatedNode.LedgerEntryType == LedgerEntryType.Offer)
					{
						if (Node.CreatedNode.New is LOOffer offer && CurrentPairOffer(offer))
						{
							OnOfferCreate?.Invoke(offer);
						}
					}

					// A deleted offer with no Previous fields is treated as removed without any
					// fill. One with Previous fields is treated as fully filled.
					if (Node.DeletedNode != null && Node.DeletedNode.LedgerEntryType == LedgerEntryType.Offer)
					{
						if (Node.DeletedNode.Final is LOOffer offer && CurrentPairOffer(offer))
						{
							if (Node.DeletedNode.Previous == null)
							{
								OnOfferCancelInCreate?.Invoke(offer);
							}
							else
							{
								OnOfferFilled?.Invoke(offer);
							}
						}
					}

					// A modified offer still holds its remaining amounts in Final, so it is
					// reported as partially filled.
					if (Node.ModifiedNode != null && Node.ModifiedNode.LedgerEntryType == LedgerEntryType.Offer)
					{
						if (Node.ModifiedNode.Final is LOOffer offer && CurrentPairOffer(offer))
						{
							OnOfferPartialFilled?.Invoke(offer);
						}
					}
				}
			}
			return Task.CompletedTask;
		}
    }
}
