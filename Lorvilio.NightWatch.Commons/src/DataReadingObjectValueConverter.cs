using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Commons;

/// <summary>
/// Reads JSON primitives of <c>object</c> properties as bool/double/DateTimeOffset/string instead of JsonElement
/// (objects and arrays stay JsonElement). Numbers are doubles, the type numeric reading values have.
/// </summary>
public class DataReadingObjectValueConverter : JsonConverter<object>
{
    public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        switch (reader.TokenType)
        {
            case JsonTokenType.True: return true;
            case JsonTokenType.False: return false;
            case JsonTokenType.Number: return reader.GetDouble();
            case JsonTokenType.String: return reader.TryGetDateTimeOffset(out var d) ? (object)d : reader.GetString();
            default:
                using (var doc = JsonDocument.ParseValue(ref reader)) { return doc.RootElement.Clone(); }
        }
    }

    public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
    {
        if (value.GetType() == typeof(object)) { writer.WriteStartObject(); writer.WriteEndObject(); return; }
        JsonSerializer.Serialize(writer, value, value.GetType(), options);
    }
}
