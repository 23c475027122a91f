/*
 * Holds one page-wise loaded list of items, together with a marker, a more-data flag and a loaded
 * flag.
 */
using System.Collections.Generic;

namespace ZenriTro.Application.Dtos.Offers
{
    public sealed class OfferListDto<T>
        : ObservableModel<OfferListDto<T>>
    {
        /// <summary>
        /// A new list starts empty and assumes more data exists, with IsLoaded false.
        /// </summary>
        public OfferListDto()
        {
            Items = new List<T>();
            HasDataElse = true;
        }

        public List<T> Items { get; private set; }
        public object Marker { get; private set; }
        public bool HasDataElse { get; private set; }
        public bool IsLoaded { get; private set; }

        /// <summary>
        /// Sets IsLoaded to true. Nothing here resets it to false.
        /// </summary>
        public void SetIsLoaded()
        {
            IsLoaded = true;
        }
    }
}
