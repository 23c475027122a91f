using Newtonsoft.Json;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.Models.Transactions;

namespace Wallet.Ex.XRPL.Models.Methods;

public class AccountTransactionsRequest
{
    public AccountTransactionsRequest(string account)
    {
        Account = account;
    }

    [JsonProperty("account")]
    public string Account { get; set; }

    [JsonProperty("forward")]
    public bool Forward { get; set; }

    [JsonProperty("limit")]
    public int Limit { get; set; }

    [JsonProperty("marker", NullValueHandling = NullValueHandling.Ignore)]
    public object Marker { get; set; }
}

public class AccountTransactions
{
    [JsonProperty("marker")]
    public object Marker { get; set; }

    [JsonProperty("transactions")]
    public List<TransactionSummary> Transactions { get; set; }
}

/// <summary>
/// A validated transaction with its metadata.
/// </summary>
public interface IAccountTransaction
{
    string Hash { get; }
    ITransactionResponseCommon Transaction { get; }
    Meta Meta { get; }
}

/// <summary>
/// A transaction as tx and account_tx return it. The transaction is read from tx_json
/// (API v2) or transaction (API v1); hash, date and metadata given beside it are copied onto it.
/// </summary>
public class TransactionSummary : IAccountTransaction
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

    [JsonProperty("close_time_iso")]
    public DateTime CloseTimeIso { get; set; }

    [JsonProperty("validated")]
    public bool Validated { get; set; }

    [System.Runtime.Serialization.OnDeserialized]
    private void OnDeserialized(System.Runtime.Serialization.StreamingContext context) =>
        Hash = TransactionLinks.Join(Transaction, Hash, Meta, CloseTimeIso == default ? null : CloseTimeIso);
}

internal static class TransactionLinks
{
    /// <summary>
    /// Returns the hash of the pair.
    /// </summary>
    public static string Join(ITransactionResponseCommon tx, string hash, Meta meta, DateTime? closeTime)
    {
        if (tx == null) return hash;
        tx.Hash ??= hash;
        tx.Meta ??= meta;
        tx.Date ??= closeTime;
        return hash ?? tx.Hash;
    }
}
