namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Cycle types.
    /// </summary>
    public enum NwCycleTypes
    {
        /// <summary>
        /// Pulse count.
        /// </summary>
        Cycle = 0,
        /// <summary>
        /// Duration (in minutes).
        /// </summary>
        Duration = 1,
        /// <summary>
        /// Speed (numbers/minute).
        /// </summary>
        Speed = 2
    }
}
