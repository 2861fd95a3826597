namespace Lorvilio.NightWatch.Models.Charts;

/// <summary>
/// Chart screen settings of a config. Nothing reads a member of it yet; it is kept so configs
/// round-trip.
/// </summary>
[TypeConverter(typeof(ExpandableObjectConverter))]
public class ChartScreens
{
}
