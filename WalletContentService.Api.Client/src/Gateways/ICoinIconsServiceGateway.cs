/*
 * Defines a Refit HTTP client for coin icons and makes it also serve as the shared
 * ICoinIconsService, so one registered client answers both interfaces.
 */
using Refit;
using System.Threading;
using System.Threading.Tasks;
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Interfaces;
using WalletContentService.Api.Requests;

namespace WalletContentService.Api.Client.Gateways
{
    public interface ICoinIconsServiceGateway : ICoinIconsService
    {
        /// <summary>
        /// The request object is sent as query-string parameters on a GET.
        /// </summary>
        [Get("/api/coin-icons/get-by-names")]
        Task<IconDto[]> GetByNames([Query] GetCoinIconsRequest request, CancellationToken token);

        /// <summary>
        /// This explicit implementation forwards the shared interface's call to the Refit-annotated
        /// overload, so callers holding only ICoinIconsService still make the same HTTP request.
        /// </summary>
        Task<IconDto[]> ICoinIconsService.GetByNames(GetCoinIconsRequest request, CancellationToken token) => GetByNames(request, token);
    }
}
