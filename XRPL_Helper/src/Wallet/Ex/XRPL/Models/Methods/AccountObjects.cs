/*
 * Request and reply for account_objects, paged through an opaque marker. The Marker from one reply
 * is passed back on the next request, and a null marker is left out of the request.
 */
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Models.Ledger;

namespace Wallet.Ex.XRPL.Models.Methods;

public class AccountObjectsRequest
{
    public AccountObjectsRequest(string account)
    {
        Account = account;
    }

    [JsonProperty("account")]
    public string Account { get; set; }

    [JsonProperty("limit")]
    public int Limit { get; set; }

    [JsonProperty("marker", NullValueHandling = NullValueHandling.Ignore)]
    public object Marker { get; set; }

    /// <summary>
    /// Left out when null, so no type filter is sent and objects of every type come back.
    /// </summary>
    [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
    public string Type { get; set; }

    /// <summary>
    /// Always written, false included, because it has no null handling.
    /// </summary>
    [JsonProperty("deletion_blockers_only")]
    public bool DeletionBlockersOnly { get; set; }
}

public class AccountObjects
{
    [JsonProperty("account_objects")]
    public List<BaseLedgerEntry> AccountObjectList { get; set; }

    [JsonProperty("marker")]
    public object Marker { get; set; }
}
