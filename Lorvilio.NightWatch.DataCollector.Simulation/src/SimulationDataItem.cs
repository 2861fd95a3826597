/*
 * Holds one simulated reading: an optional device, unit and reading definition, an untyped value,
 * its receipt time, and a rank that defaults to -1.
 */
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.DataCollector.Simulation;


public class SimulationDataItem
{
    public Device? Device { get; set; }
    public Unit? Unit { get; set; }
    public ReadingDefinition? ReadingDef { get; set; }
    public object? Value { get; set; }
    public DateTimeOffset ReceivedOnUtc { get; set; }
    public int ValueRank { get; set; } = -1;
}
