/*
 * Contract for asynchronously fetching the icons matching a request's names, with cancellation.
 */
using WalletContentService.Api.Dtos;
using WalletContentService.Api.Requests;

namespace WalletContentService.Api.Interfaces;

public interface ICoinIconsService
{
    public Task<IconDto[]> GetByNames(GetCoinIconsRequest request, CancellationToken token);
}
