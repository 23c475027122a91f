using ZenriTro.Application.Dtos.Offers;

namespace ZenriTro.Application.Services.Offers
{
    /// <summary>
    /// Lazy service requesting for offer by specified currency and issuer
    /// </summary>
    public interface IObservableCurrencyOffersService
    {
        /// <summary>
        /// Lazy request for get offers for specified currency and issuer.
        /// Return OfferDto with TotalCount field
        /// </summary>
        Task<OfferDto> GetAll(string currency, string issuer);
    }
}
