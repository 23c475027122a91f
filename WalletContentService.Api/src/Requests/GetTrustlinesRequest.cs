/*
 * Trustline listing request, adding nothing to inherited Query, Skip and Take.
 */
using WalletContentService.Api.Requests.Base;

namespace WalletContentService.Api.Requests;

public sealed class GetTrustlinesRequest : BaseRequest
{
}
