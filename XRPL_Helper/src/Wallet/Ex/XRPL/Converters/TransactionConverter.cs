using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Transactions;
using Wallet.Ex.XRPL.XrplTransaction;

namespace Wallet.Ex.XRPL.Converters;

/// <summary>
/// Reads a transaction as the ledger returns it into the response class of its TransactionType.
/// </summary>
public class TransactionConverter : JsonConverter
{
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => typeof(ITransactionCommon).IsAssignableFrom(objectType);

    protected virtual Type GetTransactionClass(TransactionType type) => TransactionTypes.ResponseType(type);

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        var token = JToken.Load(reader);
        if (token.Type != JTokenType.Object) return null;
        var type = token["TransactionType"]!.ToObject<TransactionType>(serializer);
        var tx = Activator.CreateInstance(GetTransactionClass(type))!;
        serializer.Populate(token.CreateReader(), tx);
        return tx;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) =>
        throw new NotSupportedException();
}

/// <summary>
/// Reads a transaction to be signed into the request class of its TransactionType.
/// </summary>
public class TransactionRequestConverter : TransactionConverter
{
    protected override Type GetTransactionClass(TransactionType type) => TransactionTypes.RequestType(type);
}
