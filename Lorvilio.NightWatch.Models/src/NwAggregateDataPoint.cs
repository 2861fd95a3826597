/*
 * Holds summary statistics for a set of NwDataPoint values: the boundary points First, Last, Min
 * and Max, plus numeric Average and Mean (default 0.0) and an optional Mode.
 */
using Lorvilio.NightWatch.MqBrokerMessages;

namespace Lorvilio.NightWatch.Models;

public record NwAggregateDataPoint
{
    public NwDataPoint First { get; set; }

    public NwDataPoint Last { get; set; }

    public NwDataPoint Max { get; set; }

    public NwDataPoint Min { get; set; }

    public double Average { get; set; }

    public double Mean { get; set; } = 0.0D;

    public double? Mode { get; set; }

    public override string ToString()
    {
        // First, Last, Min and Max must be non-null because each is dereferenced here, while a
        // null Mode just prints nothing after "Mode:".
        return
            $"First:{First.ToString()}{Environment.NewLine}" +
            $"Last:{Last.ToString()}{Environment.NewLine}" +
            $"Min:{Min.ToString()}{Environment.NewLine}" +
            $"Max:{Max.ToString()}{Environment.NewLine}" +
            $"Average:{Average}{Environment.NewLine}" +
            $"Mean:{Mean}{Environment.NewLine}" +
            $"Mode:{Mode}";
    }
}
