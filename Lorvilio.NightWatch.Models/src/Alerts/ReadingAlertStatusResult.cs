using System.Net;
using System.Text;

namespace Lorvilio.NightWatch.Models.Alerts
{
    /// <summary>
    /// One evaluated reading alert for one unit: the alert is on, or (IsAlertEndedNotification) it
    /// has just ended.
    /// </summary>
    public class ReadingAlertStatusResult
    {
        public ReadingAlertStatusResult(ReadingAlert alert)
        {
            Alert = alert;
        }

        public ReadingAlert Alert { get; }
        public Guid TenantId { get; set; }
        public Guid InstanceId { get; set; }
        public Guid DeviceUid { get; set; }
        public Guid UnitUid { get; set; }
        public string ParentName { get; set; }
        public double? LastValue { get; set; }
        public DateTimeOffset? LastValueReceivedOn { get; set; }
        public DateTime? FirstTriggerOn { get; set; }
        public bool IsSimulation { get; set; }
        public bool IsAlertEndedNotification { get; set; }

        /// <summary>
        /// Short text: the given body, then the alert name, unit, condition and last value.
        /// </summary>
        public string PrepareHtmlMessage(string body)
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(body))
                sb.AppendLine(WebUtility.HtmlEncode(body));
            sb.AppendLine(AlertHtml.Title(Alert?.Name, IsAlertEndedNotification));
            sb.AppendLine($"Unit: {WebUtility.HtmlEncode(ParentName)}");
            sb.AppendLine(WebUtility.HtmlEncode(Alert?.ConditionText));
            sb.AppendLine($"Last value: {LastValue} on {LastValueReceivedOn}");
            return sb.ToString();
        }

        /// <summary>
        /// Detailed text for a mail or an attached file: the alert, the chart image when there is
        /// one, the aggregate and the latest data points.
        /// </summary>
        public string PrepareHtmlMessage(string chartUri, List<NwDataPoint> dataPoints, NwAggregateDataPoint aggregateDataPoint)
        {
            var sb = new StringBuilder();
            sb.AppendLine(PrepareHtmlMessage(null));
            if (FirstTriggerOn != null)
                sb.AppendLine($"First triggered on: {FirstTriggerOn}");
            AlertHtml.AppendChart(sb, chartUri, dataPoints, aggregateDataPoint);
            return sb.ToString();
        }
    }

    internal static class AlertHtml
    {
        public static string Title(string alertName, bool isEnded)
            => $"<b>{WebUtility.HtmlEncode(alertName)}</b>" + (isEnded ? " (ended)" : "");

        public static void AppendChart(StringBuilder sb, string chartUri, List<NwDataPoint> dataPoints, NwAggregateDataPoint aggregateDataPoint)
        {
            // The chart generator answers base64 PNG text; anything with a scheme is used as it is.
            if (!string.IsNullOrWhiteSpace(chartUri))
                sb.AppendLine($"<img src=\"{WebUtility.HtmlEncode(chartUri.Contains(':') ? chartUri : "data:image/png;base64," + chartUri)}\"/>");
            if (aggregateDataPoint?.First != null)
                sb.AppendLine(aggregateDataPoint.ToString());
            if (dataPoints?.Count > 0)
            {
                sb.AppendLine("<pre>");
                foreach (var point in dataPoints)
                    sb.AppendLine($"{point.ReceivedOnUtc:u}  {point.Value}");
                sb.AppendLine("</pre>");
            }
        }
    }
}
