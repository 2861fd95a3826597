namespace Lorvilio.NightWatch.Models.Charts;

/// <summary>
/// A chart widget; its reading definitions select the series pushed as chart data.
/// </summary>
public class ChartWidget
{
    public List<ChartReadingDefinition> ReadingDefinitions { get; set; } = new List<ChartReadingDefinition>();
}
