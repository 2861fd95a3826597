/*
 * Flattens alert results into surrogates, copying each result's own fields together with the
 * settings of its alert. It adds a readable trigger text taken from the trigger enum's Description
 * attribute. The output list keeps the input's order, and a null list gives null.
 */
using System.Reflection;

namespace Lorvilio.NightWatch.Models.Alerts
{
    /// <summary>
    /// Turns alert results into their flat surrogates; a null list gives null.
    /// </summary>
    public static class AlertStatusResultExtenisons
    {
        /// <summary>
        /// Reading results also carry the unit, reading definition, chart point count, first
        /// trigger time, last value and simulation flag, with the alert's EffectiveThreshold stored
        /// as AlertThresholdValue.
        /// </summary>
        public static List<ReadingAlertStatusResultSurrogate> FromAlertStatusResults(this List<ReadingAlertStatusResult> results)
        {
            return results?.Select(r => new ReadingAlertStatusResultSurrogate
            {
                AlertUid = r.Alert.Uid,
                TenantId = r.TenantId,
                DeviceUid = r.DeviceUid,
                UnitUid = r.UnitUid,
                ParentName = r.ParentName,
                AlertName = r.Alert.Name,
                AlertConditionText = r.Alert.ConditionText,
                AlertReadingDefinitionName = r.Alert.ReadingDefinitionName,
                AlertThresholdValue = r.Alert.EffectiveThreshold,
                AlertChartDataPointCount = r.Alert.ChartDataPointCount,
                AlertEvaluationDurationInSeconds = r.Alert.EvalIntervalInSeconds,
                AlertTrackDurationInSeconds = r.Alert.TrackDurationInSeconds,
                AlertTriggerWhen = r.Alert.TriggerWhen,
                AlertTriggerWhenText = DescriptionOf(r.Alert.TriggerWhen),
                FirstTriggerOn = r.FirstTriggerOn,
                LastValue = r.LastValue,
                LastValueReceivedOn = r.LastValueReceivedOn,
                IsAlertEndedNotification = r.IsAlertEndedNotification,
                IsSimulation = r.IsSimulation,
            }).ToList();
        }

        /// <summary>
        /// Device results fill only the base fields; as in the reading overload,
        /// EvalIntervalInSeconds goes into AlertEvaluationDurationInSeconds.
        /// </summary>
        public static List<DeviceAlertStatusResultSurrogate> FromAlertStatusResults(this List<DeviceAlertStatusResult> results)
        {
            return results?.Select(r => new DeviceAlertStatusResultSurrogate
            {
                AlertUid = r.Alert.Uid,
                TenantId = r.TenantId,
                DeviceUid = r.DeviceUid,
                ParentName = r.ParentName,
                AlertName = r.Alert.Name,
                AlertConditionText = r.Alert.ConditionText,
                AlertEvaluationDurationInSeconds = r.Alert.EvalIntervalInSeconds,
                AlertTrackDurationInSeconds = r.Alert.TrackDurationInSeconds,
                AlertTriggerWhen = r.Alert.TriggerWhen,
                AlertTriggerWhenText = DescriptionOf(r.Alert.TriggerWhen),
                LastValueReceivedOn = r.LastValueReceivedOn,
                IsAlertEndedNotification = r.IsAlertEndedNotification,
            }).ToList();
        }

        /// <summary>
        /// Looks up the enum member by name through reflection and returns its Description text. A
        /// member without one gives its own name, and a value with no member of its own, such as an
        /// undefined number 7, gives "7".
        /// </summary>
        private static string DescriptionOf(AlertTriggerTypes value)
            => typeof(AlertTriggerTypes).GetField(value.ToString())?.GetCustomAttribute<DescriptionAttribute>()?.Description
               ?? value.ToString();
    }
}
