/*
 * Converts Currency to and from the ledger's Amount JSON. The write side picks a bare value or a
 * three-field object by IsXrp, and the read side picks by the JSON token's type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wallet.Ex.XRPL.Models.Common;

namespace Wallet.Ex.XRPL.Converters;

/// <summary>
/// Reads and writes the ledger's Amount: a string of drops for XRP, an object
/// {currency, issuer, value} for a token.
/// </summary>
public class CurrencyConverter : JsonConverter<Currency>
{
    public override void WriteJson(JsonWriter writer, Currency? value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        if (value.IsXrp())
        {
            // XRP is written as the bare Value string of drops; CurrencyCode and Issuer are left
            // out.
            writer.WriteValue(value.Value);
            return;
        }

        writer.WriteStartObject();
        writer.WritePropertyName("currency");
        writer.WriteValue(value.CurrencyCode);
        writer.WritePropertyName("issuer");
        writer.WriteValue(value.Issuer);
        writer.WritePropertyName("value");
        writer.WriteValue(value.Value);
        writer.WriteEndObject();
    }

    public override Currency? ReadJson(JsonReader reader, Type objectType, Currency? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var token = JToken.Load(reader);
        switch (token.Type)
        {
            case JTokenType.Null:
            case JTokenType.Undefined:
                return null;
            case JTokenType.Object:
                // An object without "currency" gets CurrencyCode "XRP". If it also has no issuer,
                // IsXrp then treats it as XRP.
                return new Currency
                {
                    CurrencyCode = (string?)token["currency"] ?? "XRP",
                    Issuer = (string?)token["issuer"],
                    Value = (string?)token["value"]
                };
            default:
                // Any other token, such as a drops string or a bare number, becomes Value through
                // ToString. CurrencyCode keeps its default "XRP".
                return new Currency { Value = token.ToString() };
        }
    }
}
