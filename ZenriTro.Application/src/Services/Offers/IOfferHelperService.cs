/*
 * Maps ledger LOOffer entries to OfferDetailsDto and fills in currency icons, working either on
 * currency DTOs or directly on raw offers.
 */
using ZenriTro.Application.Dtos.Currency;
using ZenriTro.Application.Dtos.Offers;
using Wallet.Ex.XRPL.Models.Ledger;

namespace ZenriTro.Application.Services.Offers
{
    public interface IOfferHelperService
    {
        Task UpdateIconDtos(IEnumerable<CurrencyBaseInfoDto> currencies);

        OfferDetailsDto ToDto(LOOffer entry);

        Task UpdateIcons(IEnumerable<LOOffer> loOffers);
    }
}
