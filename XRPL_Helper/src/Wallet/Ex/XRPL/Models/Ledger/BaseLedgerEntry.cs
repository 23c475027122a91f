using Newtonsoft.Json;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.Models.Enums;

namespace Wallet.Ex.XRPL.Models.Ledger;

/// <summary>
/// A ledger object; the concrete class is chosen by LedgerEntryType.
/// </summary>
[JsonConverter(typeof(LedgerEntryConverter))]
public class BaseLedgerEntry
{
    public LedgerEntryType LedgerEntryType { get; set; }

    [JsonProperty("index")]
    public string Index { get; set; }
}
