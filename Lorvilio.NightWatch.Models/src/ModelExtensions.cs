namespace Lorvilio.NightWatch.Models;

public static class ModelExtensions
{
    /// <summary>
    /// Expected length of one cycle in milliseconds. Duration: value duration-units per cycle
    /// (2 Seconds gives 2000). Speed: value cycles per duration-unit (30 per Minutes gives 2000).
    /// Anything else, or a missing or non-positive value, gives 0.
    /// </summary>
    public static double CalculateCycle(NwCycleTypes? type, NwCycleDurationTypes? duration, double? value)
    {
        if (duration == null || !(value > 0)) return 0;

        double multiplier = duration.Value.MillisecondsMultiplier();
        return type switch
        {
            NwCycleTypes.Duration => value.Value * multiplier,
            NwCycleTypes.Speed => multiplier / value.Value,
            _ => 0
        };
    }

    /// <summary>
    /// A cycle signal gives an expected cycle time only with a time based type and a duration type.
    /// </summary>
    public static bool IsValidCycleSignalForUndefinedStoppage(this NwCycleTypes? type, NwCycleDurationTypes? duration)
        => type.IsValidCycleTypeForUndefinedStoppage() && duration != null;

    /// <summary>
    /// Duration and Speed translate into a time; Cycle (a pulse count) does not.
    /// </summary>
    public static bool IsValidCycleTypeForUndefinedStoppage(this NwCycleTypes? type)
        => type is NwCycleTypes.Duration or NwCycleTypes.Speed;
}
