/*
 * Fills an existing offer item model from an offer DTO. It copies the raw fields and derives
 * display strings: the two exchange rates and the primary and secondary amount labels.
 */
using ZenriTro.Application.Dtos.Offers;
using ZenriTro.Application.Helpers;
using Wallet.UI.App.Models.Offers;

namespace Wallet.UI.App.Mappers;

internal static class OfferMappers
{
    public static Action<OfferItemModel, OfferDetailsDto> DetailsDtoToOfferItemModel = (result, offer) =>
    {
        // Example: TakerGets is 50 of A and TakerPays is 200 of B. That gives getsPerPay 0.25 and
        // paysPerGet 4 before formatting, so the labels read 1 B = 0.25 A and 1 A = 4 B.
        var getsPerPay = ValueHelpers.ToDecimalFormat(offer.TakerGets.Balance / offer.TakerPays.Balance);
        var paysPerGet = ValueHelpers.ToDecimalFormat(offer.TakerPays.Balance / offer.TakerGets.Balance);
        var isSell = offer.IsSellOffer;
        // Sell offers lead with the TakerGets amount and pair, which in the example gives 50 A/B
        // and then 200 B. Other offers lead with TakerPays, giving 200 B/A and then 50 A.
        var primaryTokenInfo = isSell
            ? $"{ValueHelpers.ToDecimalFormat(offer.TakerGets.Balance)} {offer.TakerGets.Name}/{offer.TakerPays.Name}"
            : $"{ValueHelpers.ToDecimalFormat(offer.TakerPays.Balance)} {offer.TakerPays.Name}/{offer.TakerGets.Name}";
        var secondaryTokenInfo = isSell
            ? $"{ValueHelpers.ToDecimalFormat(offer.TakerPays.Balance)} {offer.TakerPays.Name}"
            : $"{ValueHelpers.ToDecimalFormat(offer.TakerGets.Balance)} {offer.TakerGets.Name}";

        result.TakerGets = offer.TakerGets;
        result.TakerPays = offer.TakerPays;
        result.Quality = offer.Quality;
        result.Sequence = offer.Sequence;
        result.IsSellOffer = isSell;
        result.PriceForOnePayCurrency = $"1 {offer.TakerPays.Name} = {getsPerPay} {offer.TakerGets.Name}";
        result.PriceForOneGetCurrency = $"1 {offer.TakerGets.Name} = {paysPerGet} {offer.TakerPays.Name}";
        result.Expiration = offer.Expiration;
        result.PrimaryTokenInfo = primaryTokenInfo;
        result.SecondaryTokenInfo = secondaryTokenInfo;
    };
}
