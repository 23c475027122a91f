/*
 * Converts the NFTokenPage token list between a List of NFToken and the ledger's array of
 * single-key wrapper objects.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Wallet.Ex.XRPL.Models.Ledger;

namespace Wallet.Ex.XRPL.Converters;

/// <summary>
/// NFTokenPage lists its tokens as [{ "NFToken": { "NFTokenID": …, "URI": … } }].
/// </summary>
public class NFTokenListConverter : JsonConverter<List<NFToken>>
{
    public override void WriteJson(JsonWriter writer, List<NFToken>? value, JsonSerializer serializer)
    {
        if (value == null)
        {
            writer.WriteNull();
            return;
        }

        // Each token is wrapped in a one-entry dictionary so that it serializes as {"NFToken":
        // token}.
        serializer.Serialize(writer, value.Select(t => new Dictionary<string, NFToken> { ["NFToken"] = t }));
    }

    public override List<NFToken>? ReadJson(JsonReader reader, Type objectType, List<NFToken>? existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        var token = JToken.Load(reader);
        if (token.Type != JTokenType.Array) return null;
        // An element without the "NFToken" key is read as the token itself; a non-array token
        // gives null.
        return token.Select(t => (t["NFToken"] ?? t).ToObject<NFToken>(serializer)!).ToList();
    }
}
