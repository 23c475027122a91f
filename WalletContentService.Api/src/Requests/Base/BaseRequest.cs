/*
 * Shared search and paging inputs; Take defaults to 20.
 */
namespace WalletContentService.Api.Requests.Base;

public class BaseRequest
{
    public string? Query { get; set; }
    public int Skip { get; set; }
    public int Take { get; set; } = 20;
}
