namespace Lorvilio.NightWatch.Models.Sinks
{
    /// <summary>
    /// Role of a sink. Integration sinks receive collected readings, Alert sinks receive alert
    /// results. The Code goes into RabbitMQ routing keys and queue names.
    /// </summary>
    public enum SinkKinds
    {
        /// <summary>
        /// Receives collected readings.
        /// </summary>
        [Code("data")]
        Integration = 0,
        /// <summary>
        /// Receives reading and device alerts.
        /// </summary>
        [Code("alert")]
        Alert = 10,
    }
}
