/*
 * Flat result types written out for sinks and channels. The base class holds what reading and
 * device results share, the reading class adds unit and value fields, and the device class adds
 * nothing.
 */
namespace Lorvilio.NightWatch.Models.Alerts
{
    /// <summary>
    /// Flat, serializable form of an alert result, as published to sinks and channels.
    /// </summary>
    public abstract class AlertStatusResultSurrogateBase
    {
        public Guid AlertUid { get; set; }
        public Guid TenantId { get; set; }
        public Guid DeviceUid { get; set; }
        public string ParentName { get; set; }
        public string AlertName { get; set; }
        public string AlertConditionText { get; set; }
        public int? AlertEvaluationDurationInSeconds { get; set; }
        public int? AlertTrackDurationInSeconds { get; set; }
        /// <summary>
        /// The trigger goes to JSON by member name; AlertTriggerWhenText carries its Description
        /// text beside it.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public AlertTriggerTypes AlertTriggerWhen { get; set; }
        public string AlertTriggerWhenText { get; set; }
        public DateTimeOffset? LastValueReceivedOn { get; set; }
        public bool IsAlertEndedNotification { get; set; }
    }

    public class ReadingAlertStatusResultSurrogate : AlertStatusResultSurrogateBase
    {
        public Guid UnitUid { get; set; }
        public string AlertReadingDefinitionName { get; set; }
        public double AlertThresholdValue { get; set; }
        public int? AlertChartDataPointCount { get; set; }
        /// <summary>
        /// FirstTriggerOn is a DateTime while LastValueReceivedOn is a DateTimeOffset, matching
        /// ReadingAlertStatusResult.
        /// </summary>
        public DateTime? FirstTriggerOn { get; set; }
        public double? LastValue { get; set; }
        public bool IsSimulation { get; set; }
    }

    /// <summary>
    /// Only its type sets device results apart from reading ones.
    /// </summary>
    public class DeviceAlertStatusResultSurrogate : AlertStatusResultSurrogateBase
    {
    }
}
