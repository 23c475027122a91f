/*
 * Portfolio queries: the full list as an ObservableCollection for binding, one item by issuer and
 * currency code, and info for a single token.
 */
using ZenriTro.Application.Dtos.Portfolio;
using ZenriTro.Application.Dtos.Tokens;
using System.Collections.ObjectModel;

namespace ZenriTro.Application.Services.Portfolio
{
    public interface IPortfolioService
    {
        Task<ObservableCollection<PortfolioItemDto>> GetAll();

        Task<PortfolioItemDto> GetByIdAsync(string issuer, string currencyCode);

        Task<TokenInfoDto> GetTokenInfoAsync(string token);
    }
}
