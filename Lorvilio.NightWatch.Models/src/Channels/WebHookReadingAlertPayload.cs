using Lorvilio.NightWatch.Models.Alerts;

namespace Lorvilio.NightWatch.Models.Channels
{
    /// <summary>
    /// JSON body a web hook channel posts for one reading alert.
    /// </summary>
    public class WebHookReadingAlertPayload
    {
        public ReadingAlertStatusResultSurrogate Alert { get; set; }

        /// <summary>
        /// Alert chart as a Base64 PNG; null when no chart was generated.
        /// </summary>
        public string Base64Png { get; set; }

        public NwAggregateDataPoint AggregateDataPoint { get; set; }
    }
}
