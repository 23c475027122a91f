/*
 * Stores a transaction for System.Text.Json by wrapping its Newtonsoft JSON with its runtime class
 * name, so Read can rebuild the same concrete class.
 */
using System.Text.Json;
using Wallet.Ex.XRPL.Models.Transactions;

namespace Wallet.Ex.XRPL.Converters;

/// <summary>
/// System.Text.Json form of a transaction held as ITransactionCommon:
/// {"type": class name, "tx": the transaction's ledger JSON}.
/// </summary>
public class TransactionJsonConverter : System.Text.Json.Serialization.JsonConverter<ITransactionCommon>
{
    public override ITransactionCommon? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        using var doc = JsonDocument.ParseValue(ref reader);
        if (doc.RootElement.ValueKind != JsonValueKind.Object) return null;
        // The "type" name is resolved in the assembly that declares ITransactionCommon. The "tx"
        // text then goes back through Newtonsoft, so the models' Newtonsoft attributes and
        // converters apply.
        var type = typeof(ITransactionCommon).Assembly.GetType(doc.RootElement.GetProperty("type").GetString()!)!;
        return (ITransactionCommon?)Newtonsoft.Json.JsonConvert.DeserializeObject(doc.RootElement.GetProperty("tx").GetRawText(), type);
    }

    public override void Write(Utf8JsonWriter writer, ITransactionCommon value, JsonSerializerOptions options)
    {
        writer.WriteStartObject();
        writer.WriteString("type", value.GetType().FullName);
        writer.WritePropertyName("tx");
        // WriteRawValue inserts Newtonsoft's output unchanged, so "tx" holds the ledger field
        // names that the model declares.
        writer.WriteRawValue(Newtonsoft.Json.JsonConvert.SerializeObject(value));
        writer.WriteEndObject();
    }
}
