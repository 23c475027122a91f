/*
 * Pairs a sequence of items with an integer Total count.
 */
namespace WalletContentService.Api.Models;

public class DataResult<T>
{
    public IEnumerable<T> Data { get; set; } = null!;

    public int Total { get; set; }
}
