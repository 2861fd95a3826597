/*
 * Pairs an optional device with its simulation items; Items starts as an empty list rather than
 * null.
 */
namespace Lorvilio.NightWatch.DataCollector.Simulation;

using Lorvilio.NightWatch.Models.Configuration;

public class SimulationData
{
    public Device? Device { get; set; }
    public List<SimulationDataItem> Items { get; set; } = new List<SimulationDataItem>();
}
