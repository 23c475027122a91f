/*
 * Declares a Refit HTTP client for the trustline endpoints and lets it stand in for
 * ITrustlinesService. The service interface's members are implemented explicitly as default
 * methods that forward to the attributed Refit methods, so callers of the service interface end up
 * making these HTTP calls.
 */
using Refit;
using System.Threading;
using System.Threading.Tasks;
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Models;
using WalletContentService.Api.Requests;

namespace WalletContentService.Api.Client.Gateways
{
    public interface ITrustlineServiceGateway : ITrustlinesService
    {
        /// <summary>
        /// [Query] turns the request object's public properties into query-string parameters.
        /// </summary>
        [Get("/api/trustlines/get-by-full-name")]
        Task<TrustlineDto> GetByFullNameAsync([Query] GetTrustlineByFullNameRequest request, CancellationToken token);

        [Get("/api/trustlines")]
        Task<DataResult<TrustlineDto>> GetAsync([Query] GetTrustlinesRequest request, CancellationToken token);

        Task<TrustlineDto> ITrustlinesService.GetByFullNameAsync(GetTrustlineByFullNameRequest request, CancellationToken token) => GetByFullNameAsync(request, token);

        Task<DataResult<TrustlineDto>> ITrustlinesService.GetAsync(GetTrustlinesRequest request, CancellationToken token) => GetAsync(request, token);
    }
}
