namespace Lorvilio.NightWatch.Models.Sinks
{
    /// <summary>
    /// Which readings a topic publishes with respect to MES signals.
    /// </summary>
    public enum TopicMesMode
    {
        /// <summary>
        /// All readings.
        /// </summary>
        None = 0,
        /// <summary>
        /// Only MES signal readings.
        /// </summary>
        Signal = 10,
        /// <summary>
        /// Only readings that are not MES signals.
        /// </summary>
        NonSignal = 20,
    }
}
