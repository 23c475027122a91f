/*
 * Lists the icon names to look up; Names must be assigned.
 */
namespace WalletContentService.Api.Requests;

public sealed class GetCoinIconsRequest
{
    public string[] Names { get; set; } = null!;
}
