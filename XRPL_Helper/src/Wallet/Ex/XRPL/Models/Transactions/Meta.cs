using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Ledger;

namespace Wallet.Ex.XRPL.Models.Transactions;

/// <summary>
/// Transaction metadata: the result and the ledger objects the transaction touched.
/// </summary>
public class Meta
{
    public List<AffectedNode> AffectedNodes { get; set; }

    public string TransactionResult { get; set; }

    [JsonProperty("nftoken_id", NullValueHandling = NullValueHandling.Ignore)]
    public string NFTokenID { get; set; }

    /// <summary>
    /// DeliveredAmount: what a partial payment delivered.
    /// </summary>
    [JsonProperty("DeliveredAmount", NullValueHandling = NullValueHandling.Ignore)]
    public Currency PartialDeliveredAmount { get; set; }

    [JsonProperty("delivered_amount", NullValueHandling = NullValueHandling.Ignore)]
    public Currency ActuallyDeliveredAmount { get; set; }
}

public class AffectedNode
{
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public NodeInfo CreatedNode { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public NodeInfo ModifiedNode { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public NodeInfo DeletedNode { get; set; }
}

/// <summary>
/// One created, modified or deleted ledger object. FinalFields, PreviousFields and NewFields are
/// kept as sent; Final, Previous and New read them as the object class of LedgerEntryType.
/// Previous is null when the node has no PreviousFields.
/// </summary>
public class NodeInfo
{
    private static readonly JsonSerializer Serializer = JsonSerializer.CreateDefault();

    public LedgerEntryType LedgerEntryType { get; set; }

    public string LedgerIndex { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public NodeFields FinalFields { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public NodeFields PreviousFields { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public NodeFields NewFields { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string PreviousTxnID { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public uint? PreviousTxnLgrSeq { get; set; }

    private BaseLedgerEntry _final, _previous, _new;

    [JsonIgnore]
    public BaseLedgerEntry Final => _final ??= ToEntry(FinalFields);

    [JsonIgnore]
    public BaseLedgerEntry Previous => _previous ??= ToEntry(PreviousFields);

    [JsonIgnore]
    public BaseLedgerEntry New => _new ??= ToEntry(NewFields);

    private BaseLedgerEntry ToEntry(NodeFields fields) =>
        fields == null ? null : LedgerEntryConverter.Read(JObject.FromObject(fields, Serializer), LedgerEntryType, Serializer);
}

/// <summary>
/// Field name to value, as the node lists them (nested objects as JObject).
/// </summary>
public class NodeFields : Dictionary<string, object>
{
    [JsonIgnore]
    public object Balance => TryGetValue("Balance", out var balance) ? balance : null;
}
