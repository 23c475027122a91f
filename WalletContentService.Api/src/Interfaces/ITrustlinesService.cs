/*
 * Contract for trustline lookups: a filtered, paged listing that returns items plus a total, and a
 * single lookup by full name.
 */
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Models;
using WalletContentService.Api.Requests;

namespace WalletContentService.Api.Interfaces;

public interface ITrustlinesService
{
    Task<DataResult<TrustlineDto>> GetAsync(GetTrustlinesRequest request, CancellationToken token);

    Task<TrustlineDto> GetByFullNameAsync(GetTrustlineByFullNameRequest request, CancellationToken token);
}
