using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Channels;
using Lorvilio.NightWatch.Models.Charts;

namespace Lorvilio.NightWatch.ActorModel.Commons.Messages;

/// <summary>Timer tick (or data trigger) to evaluate one alert.</summary>
public class EvaluateAlertMessage
{
    public EvaluateAlertMessage(Guid alertUid)
    {
        AlertUid = alertUid;
    }

    public Guid AlertUid { get; }
}

/// <summary>
/// Reading alerts for one channel, with the chart images (unit uid to base64 PNG), data points and
/// aggregates of the alert's reading.
/// </summary>
public class DeliverReadingAlertMessageToChannel
{
    public DeliverReadingAlertMessageToChannel(NwChannelBase channel,
                                               List<ReadingAlertStatusResult> alerts,
                                               string subject,
                                               string body,
                                               List<string> recipients,
                                               bool attachDetails,
                                               Dictionary<Guid, string> unitCharts,
                                               Dictionary<ChartDataKey, List<NwDataPoint>> dataPoints,
                                               Dictionary<ChartDataKey, NwAggregateDataPoint> aggregateDataPoints)
    {
        ChannelUid = channel.Uid;
        Alerts = alerts;
        Subject = subject;
        Body = body;
        Recipients = recipients;
        AttachDetails = attachDetails;
        UnitCharts = unitCharts;
        DataPoints = dataPoints;
        AggregateDataPoints = aggregateDataPoints;
    }

    public Guid ChannelUid { get; }
    public List<ReadingAlertStatusResult> Alerts { get; }
    public string Subject { get; }
    public string Body { get; }
    public List<string> Recipients { get; }
    public bool AttachDetails { get; }
    public Dictionary<Guid, string> UnitCharts { get; }
    public Dictionary<ChartDataKey, List<NwDataPoint>> DataPoints { get; }
    public Dictionary<ChartDataKey, NwAggregateDataPoint> AggregateDataPoints { get; }
}

/// <summary>Device alerts (no data / no change) for one channel.</summary>
public class DeliverDeviceAlertMessageToChannel
{
    public DeliverDeviceAlertMessageToChannel(NwChannelBase channel,
                                              List<DeviceAlertStatusResult> alerts,
                                              string subject,
                                              string body,
                                              List<string> recipients)
    {
        ChannelUid = channel.Uid;
        Alerts = alerts;
        Subject = subject;
        Body = body;
        Recipients = recipients;
    }

    public Guid ChannelUid { get; }
    public List<DeviceAlertStatusResult> Alerts { get; }
    public string Subject { get; }
    public string Body { get; }
    public List<string> Recipients { get; }
}

/// <summary>Reading alerts for the alert sink whose Uid (as text) is SinkUid.</summary>
public class DeliverReadingAlertMessageToSink
{
    public DeliverReadingAlertMessageToSink(string sinkUid, List<ReadingAlertStatusResult> alerts)
    {
        SinkUid = sinkUid;
        Alerts = alerts;
    }

    public string SinkUid { get; }
    public List<ReadingAlertStatusResult> Alerts { get; }
}

/// <summary>Device alerts for the alert sink whose Uid (as text) is SinkUid.</summary>
public class DeliverDeviceAlertMessageToSink
{
    public DeliverDeviceAlertMessageToSink(string sinkUid, List<DeviceAlertStatusResult> alerts)
    {
        SinkUid = sinkUid;
        Alerts = alerts;
    }

    public string SinkUid { get; }
    public List<DeviceAlertStatusResult> Alerts { get; }
}

/// <summary>
/// Asks the remote chart generator for PNG charts of the buffered data. Crosses to another
/// process, so the constructor parameter is named like the property.
/// </summary>
public class GenerateChartPngMessage
{
    public GenerateChartPngMessage(ChartData chartData)
    {
        ChartData = chartData;
    }

    public ChartData ChartData { get; }
}

/// <summary>The chart generator's answer: unit uid to base64 PNG.</summary>
public class ChartPngGeneratedMessage
{
    public Dictionary<Guid, string> UnitCharts { get; set; }
}
