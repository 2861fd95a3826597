using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Commons;

public static class JsonConstants
{
    /// <summary>A new, unfrozen instance on every call (callers add converters to it).</summary>
    public static JsonSerializerOptions Default() => new()
    {
        PropertyNameCaseInsensitive = true,
        NumberHandling = JsonNumberHandling.AllowReadingFromString,
        Converters = { new JsonStringEnumConverter() }
    };
}
