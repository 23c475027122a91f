using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wallet.Ex.XRPL.Converters;
using Wallet.Ex.XRPL.Models.Common;
using Wallet.Ex.XRPL.Models.Enums;

namespace Wallet.Ex.XRPL.Models.Transactions;

/// <summary>
/// Fields every transaction has. Session storage (System.Text.Json) keeps the concrete class.
/// </summary>
[System.Text.Json.Serialization.JsonConverter(typeof(TransactionJsonConverter))]
public interface ITransactionCommon
{
    string Account { get; set; }
    Currency Fee { get; set; }
    string MemoValue { get; }
    Meta Meta { get; set; }
    TransactionType TransactionType { get; }
    uint? Sequence { get; set; }
    uint? TicketSequence { get; set; }
}

/// <summary>
/// A transaction as the ledger returns it (tx_json of tx, account_tx and the transaction stream).
/// </summary>
public interface ITransactionResponseCommon : ITransactionCommon
{
    string Hash { get; set; }
    DateTime? Date { get; set; }
}

/// <summary>
/// Base of all transaction classes. Fields without a property of their own are kept and written
/// back, so a transaction read from JSON is submitted with all its fields.
/// </summary>
[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
public abstract class TransactionCommon : ITransactionCommon
{
    protected TransactionCommon(TransactionType type)
    {
        TransactionType = type;
    }

    public string Account { get; set; }
    public TransactionType TransactionType { get; set; }
    public Currency Fee { get; set; }
    public uint? Sequence { get; set; }
    public uint? TicketSequence { get; set; }
    public uint? SourceTag { get; set; }
    public List<MemoWrapper> Memos { get; set; }

    [JsonProperty("meta")]
    public Meta Meta { get; set; }

    /// <summary>
    /// Text of the first memo's MemoData (hex, UTF-8).
    /// </summary>
    [JsonIgnore]
    public string MemoValue
    {
        get
        {
            var data = Memos?.FirstOrDefault()?.Memo?.MemoData;
            if (string.IsNullOrEmpty(data)) return null;
            try
            {
                return Encoding.UTF8.GetString(Convert.FromHexString(data));
            }
            catch (FormatException)
            {
                return data;
            }
        }
    }

    [JsonExtensionData]
    private IDictionary<string, JToken> AdditionalFields { get; set; } = new Dictionary<string, JToken>();
}

/// <summary>
/// A transaction read from the ledger; also the class of types without one of their own.
/// </summary>
public class TransactionResponseCommon : TransactionCommon, ITransactionResponseCommon
{
    public TransactionResponseCommon() : base(default)
    {
    }

    protected TransactionResponseCommon(TransactionType type) : base(type)
    {
    }

    [JsonProperty("hash")]
    public string Hash { get; set; }

    [JsonProperty("date")]
    [JsonConverter(typeof(RippleDateTimeConverter))]
    public DateTime? Date { get; set; }
}

public class MemoWrapper
{
    public Memo Memo { get; set; }
}

public class Memo
{
    public string MemoData { get; set; }
}

public interface IPayment
{
    string Destination { get; set; }
}

public interface IPaymentChannelCreate
{
    string Destination { get; set; }
}
