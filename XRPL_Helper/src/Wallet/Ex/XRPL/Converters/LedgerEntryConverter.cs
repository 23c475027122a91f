using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wallet.Ex.XRPL.Models.Enums;
using Wallet.Ex.XRPL.Models.Ledger;

namespace Wallet.Ex.XRPL.Converters;

/// <summary>
/// Builds the ledger object class named by the entry's LedgerEntryType; types without a class of
/// their own are read as BaseLedgerEntry.
/// </summary>
public class LedgerEntryConverter : JsonConverter
{
    public override bool CanWrite => false;

    public override bool CanConvert(Type objectType) => typeof(BaseLedgerEntry).IsAssignableFrom(objectType);

    public static BaseLedgerEntry Create(LedgerEntryType type) => type switch
    {
        LedgerEntryType.AccountRoot => new LOAccountRoot(),
        LedgerEntryType.Offer => new LOOffer(),
        LedgerEntryType.RippleState => new LORippleState(),
        LedgerEntryType.NFTokenOffer => new LONFTokenOffer(),
        LedgerEntryType.NFTokenPage => new LONFTokenPage(),
        LedgerEntryType.Ticket => new LOTicket(),
        _ => new BaseLedgerEntry()
    };

    /// <summary>
    /// Reads an entry whose type is known from outside, e.g. the fields of a metadata node.
    /// </summary>
    public static BaseLedgerEntry Read(JObject fields, LedgerEntryType type, JsonSerializer serializer)
    {
        var entry = Create(type);
        serializer.Populate(fields.CreateReader(), entry);
        entry.LedgerEntryType = type;
        return entry;
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        var token = JToken.Load(reader);
        if (token.Type != JTokenType.Object) return null;
        var jo = (JObject)token;
        var type = jo["LedgerEntryType"]?.ToObject<LedgerEntryType>(serializer) ?? default;
        var entry = Create(type);
        if (!objectType.IsInstanceOfType(entry)) entry = (BaseLedgerEntry)Activator.CreateInstance(objectType)!;
        serializer.Populate(jo.CreateReader(), entry);
        return entry;
    }

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer) =>
        throw new NotSupportedException();
}
