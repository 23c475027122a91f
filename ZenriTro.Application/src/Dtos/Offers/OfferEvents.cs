/*
 * Declares three same-shaped callbacks, taking an OfferDetailsDto, for an offer being added,
 * changed or removed.
 */
namespace ZenriTro.Application.Dtos.Offers
{
    public delegate void OfferDetailsDtoAddedEventHandler(OfferDetailsDto offer);
    public delegate void OfferDetailsDtoChangedEventHandler(OfferDetailsDto offer);
    public delegate void OfferDetailsDtoRemovedEventHandler(OfferDetailsDto offer);
}
