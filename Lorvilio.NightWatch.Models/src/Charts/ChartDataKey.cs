using System;
using System.Net.NetworkInformation;

namespace Lorvilio.NightWatch.Models.Charts;

/// <summary>
/// Value equality: a null Index differs from 0; names compare case-sensitively.
/// </summary>
[TypeConverter(typeof(ChartDataKeyConverter))]
public record ChartDataKey(Guid UnitUid, string ReadingDefinitionName, int? Index = null)
{
}

/// <summary>
/// Writes a key as "unitUid|index|name", so a dictionary keyed by it survives JSON (the chart
/// messages cross to the remote chart generator through Akka's JSON serializer).
/// </summary>
public class ChartDataKeyConverter : TypeConverter
{
    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

    public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
    {
        if (value is not string text)
            return base.ConvertFrom(context, culture, value);
        var parts = text.Split('|', 3);
        return new ChartDataKey(Guid.Parse(parts[0]), parts[2], parts[1] == "" ? null : int.Parse(parts[1]));
    }

    public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
        => destinationType == typeof(string) && value is ChartDataKey key
            ? $"{key.UnitUid}|{key.Index}|{key.ReadingDefinitionName}"
            : base.ConvertTo(context, culture, value, destinationType);
}
