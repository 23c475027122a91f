using Newtonsoft.Json;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.Models.Methods;
using Wallet.Ex.XRPL.Models.Transactions;

namespace Wallet.Ex.XRPL.Models.Subscriptions;

/// <summary>
/// A "transaction" stream message. The transaction is read from tx_json (API v2) or transaction
/// (API v1); hash, close time and metadata given beside it are copied onto it.
/// </summary>
public class TransactionStream : IAccountTransaction
{
    [JsonProperty("hash")]
    public string Hash { get; set; }

    [JsonProperty("tx_json")]
    [JsonConverter(typeof(TransactionConverter))]
    public ITransactionResponseCommon Transaction { get; set; }

    [JsonProperty("transaction")]
    [JsonConverter(typeof(TransactionConverter))]
    private ITransactionResponseCommon TransactionV1 { set => Transaction = value; }

    [JsonProperty("meta")]
    public Meta Meta { get; set; }

    [JsonProperty("validated")]
    public bool Validated { get; set; }

    [JsonProperty("close_time_iso")]
    public DateTime? CloseTimeIso { get; set; }

    [System.Runtime.Serialization.OnDeserialized]
    private void OnDeserialized(System.Runtime.Serialization.StreamingContext context) =>
        Hash = TransactionLinks.Join(Transaction, Hash, Meta, CloseTimeIso);
}
