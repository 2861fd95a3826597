namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Cycle duration types.
    /// </summary>
    public enum NwCycleDurationTypes
    {
        /// <summary>
        /// Milliseconds.
        /// </summary>
        Milliseconds = 10,
        /// <summary>
        /// Seconds.
        /// </summary>
        Seconds = 20,
        /// <summary>
        /// Minutes.
        /// </summary>
        Minutes = 30,
        /// <summary>
        /// Hours.
        /// </summary>
        Hours = 40,
        /// <summary>
        /// Days.
        /// </summary>
        Days = 50,
    }
}
