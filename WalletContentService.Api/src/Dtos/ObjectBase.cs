/*
 * Generic base for DTOs with an Id and audit fields. With System.Text.Json, Id (order -1000)
 * serializes before derived properties (default 0), and audit fields (999–1003) come after them.
 */
using System.Text.Json.Serialization;

namespace WalletContentService.Api.Dtos;

public class ObjectBase<T>
{
    [JsonPropertyOrder(-1000)] public T? Id { get; set; }

    [JsonPropertyOrder(999)]
    public bool IsDeleted { get; set; }

    [JsonPropertyOrder(1000)]
    public DateTimeOffset CreateDate { get; set; }

    [JsonPropertyOrder(1001)]
    public Guid? CreatedBy { get; set; }

    [JsonPropertyOrder(1002)]
    public DateTimeOffset? UpdateDate { get; set; }

    [JsonPropertyOrder(1003)]
    public Guid? UpdatedBy { get; set; }
}
