using ZenriTro.Application.Dtos.Currency;

namespace ZenriTro.Application.Services.Settings
{
    /// <summary>
    /// Business rules for work with currency settings
    /// </summary>
    public interface ICurrencyService
    {
        /// <summary>
        /// Currency list is returned synchronously; the current currency comes from async storage.
        /// </summary>
        List<CurrencyDto> GetAll();

        Task<string> GetCurrent();

        Task SetAsync(string code);
    }
}
