/*
 * Keeps a wallet's offers in one list and raises events when an offer is added, removed or
 * updated, so listeners can follow the list's changes.
 */
using System.Collections.Generic;
using System.Linq;
using Wallet.Ex.XRPL.Models.Ledger;
using XRPL_Helper.Extensions;

namespace ZenriTro.Application.Dtos.Offers
{
    public class OfferDto
    {
        private readonly List<OfferDetailsDto> offers;

        public event OfferDetailsDtoChangedEventHandler OnOfferChanged;
        public event OfferDetailsDtoAddedEventHandler OnOfferAdded;
        public event OfferDetailsDtoRemovedEventHandler OnOfferRemoved;

        public OfferDto(IEnumerable<OfferDetailsDto> offers)
        {
            // The input is sorted by Sequence only here. Add appends at the end, so later
            // additions can leave the list out of order.
            this.offers = new List<OfferDetailsDto>(offers.OrderBy(c => c.Sequence));
        }

        /// <summary>
        /// This is a read-only wrapper over the live list, so later Add, Remove and Clear calls
        /// show through it.
        /// </summary>
        public IReadOnlyList<OfferDetailsDto> Offers => offers.AsReadOnly();

        /// <summary>
        /// Empties the list without raising OnOfferRemoved for the offers it drops.
        /// </summary>
        public void Clear()
        {
            offers.Clear();
        }

        public void Add(OfferDetailsDto offer)
        {
            offers.Add(offer);

            OnOfferAdded?.Invoke(offer);
        }

        /// <summary>
        /// Removes the first offer with a matching sequence. OnOfferRemoved is raised only when an
        /// offer was found.
        /// </summary>
        public void Remove(uint sequence)
        {
            var item = offers.FirstOrDefault(f => f.Sequence == sequence);
            if (item != null)
            {
                offers.Remove(item);

                OnOfferRemoved?.Invoke(item);
            }
        }

        /// <summary>
        /// Copies the amounts from the ledger offer into current's existing TakerPays and TakerGets
        /// objects. Both must be non-null. This does not check that current is in the list.
        /// </summary>
        public void UpdateOffer(OfferDetailsDto current, LOOffer offer)
        {
            current.TakerPays.Balance = offer.TakerPays.GetValue().Value;
            current.TakerGets.Balance = offer.TakerGets.GetValue().Value;

            OnOfferChanged?.Invoke(current);
        }

        /// <summary>
        /// Returns null when no offer has the given sequence.
        /// </summary>
        public OfferDetailsDto GetBySequence(uint sequence)
        {
            return offers.FirstOrDefault(c => c.Sequence == sequence);
        }
    }
}
