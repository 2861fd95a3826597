using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Model.Constants;

/// <summary>
/// Signal type names MES writes itself.
/// </summary>
public static class SignalTypes
{
    /// <summary>
    /// Signal type of a counter status written by a pulse counter reset.
    /// </summary>
    public const string TriggerValue = nameof(NwSignalTypes.PULSE_COUNT_RESET);
}
