using System.Net;
using System.Text;

namespace Lorvilio.NightWatch.Models.Alerts
{
    /// <summary>
    /// One evaluated device alert: the device has no data or no changes, or
    /// (IsAlertEndedNotification) that has just ended.
    /// </summary>
    public class DeviceAlertStatusResult
    {
        public DeviceAlertStatusResult(DeviceAlert alert)
        {
            Alert = alert;
        }

        public DeviceAlert Alert { get; }
        public Guid TenantId { get; set; }
        public Guid DeviceUid { get; set; }
        public string ParentName { get; set; }
        public DateTimeOffset? LastValueReceivedOn { get; set; }
        public bool IsAlertEndedNotification { get; set; }

        /// <summary>
        /// Short text: the given body, then the alert name, device, condition and last receive time.
        /// </summary>
        public string PrepareHtmlMessage(string body)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(body))
                sb.AppendLine(WebUtility.HtmlEncode(body));
            sb.AppendLine(AlertHtml.Title(Alert?.Name, IsAlertEndedNotification));
            sb.AppendLine($"Device: {WebUtility.HtmlEncode(ParentName)}");
            sb.AppendLine(WebUtility.HtmlEncode(Alert?.ConditionText));
            sb.AppendLine($"Last value received on: {LastValueReceivedOn}");
            return sb.ToString();
        }

        /// <summary>
        /// Detailed text; chart and data points are shown only when given.
        /// </summary>
        public string PrepareHtmlMessage(string body, string chartUri, List<NwDataPoint> dataPoints, NwAggregateDataPoint aggregateDataPoint)
        {
            var sb = new StringBuilder();
            sb.AppendLine(PrepareHtmlMessage(body));
            AlertHtml.AppendChart(sb, chartUri, dataPoints, aggregateDataPoint);
            return sb.ToString();
        }
    }
}
