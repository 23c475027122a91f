/*
 * Converts DateTime and DateTime? to and from ledger time, counted in whole seconds from
 * RippleEpoch.
 */
using Newtonsoft.Json;

namespace Wallet.Ex.XRPL.Converters;

/// <summary>
/// Ledger dates are whole seconds since 2000-01-01T00:00:00Z (the "ripple epoch").
/// </summary>
public class RippleDateTimeConverter : JsonConverter
{
    public static readonly DateTime RippleEpoch = new(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public override bool CanConvert(Type objectType) => objectType == typeof(DateTime) || objectType == typeof(DateTime?);

    public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
    {
        if (value is not DateTime date)
        {
            writer.WriteNull();
            return;
        }

        // Only Local times are shifted to UTC; an Unspecified value is subtracted as it stands, so
        // it is taken as UTC.
        if (date.Kind == DateTimeKind.Local) date = date.ToUniversalTime();
        // The cast drops any fraction, so 2000-01-01T00:01:30.9Z writes 90.
        writer.WriteValue((long)(date - RippleEpoch).TotalSeconds);
    }

    public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null) return null;
        return RippleEpoch.AddSeconds(Convert.ToDouble(reader.Value, System.Globalization.CultureInfo.InvariantCulture));
    }
}
