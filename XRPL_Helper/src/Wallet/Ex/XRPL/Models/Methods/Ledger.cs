/*
 * Request and reply shapes for tx, which looks up one transaction by its string, and for
 * ledger_entry, which looks up a trust line; the reply's node is read as a BaseLedgerEntry.
 */
using Newtonsoft.Json;
using Wallet.Ex.XRPL.Models.Ledger;

namespace Wallet.Ex.XRPL.Models.Methods;

public class TxRequest
{
    public TxRequest(string transaction)
    {
        Transaction = transaction;
    }

    [JsonProperty("transaction")]
    public string Transaction { get; set; }
}

/// <summary>
/// ledger_entry for the trust line between two accounts in one currency.
/// </summary>
public class LedgerEntryRequest
{
    [JsonProperty("ripple_state")]
    public RippleState RippleState { get; set; }
}

public class RippleState
{
    /// <summary>
    /// The C# name Addresses maps to the JSON key accounts; it carries the two accounts of the
    /// line, and Currency names the line's currency.
    /// </summary>
    [JsonProperty("accounts")]
    public List<string> Addresses { get; set; }

    [JsonProperty("currency")]
    public string Currency { get; set; }
}

public class LedgerEntryResponse
{
    [JsonProperty("node")]
    public BaseLedgerEntry Node { get; set; }
}
