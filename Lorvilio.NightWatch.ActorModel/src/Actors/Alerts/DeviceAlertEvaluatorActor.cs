/*
 * Tracks, from the collector passes for its device, when data last arrived and when a value last
 * changed, and on each timer tick turns that into at most one alert or ended notice.
 * CollectorDataMessage updates the timestamps and the value snapshot. EvaluateAlertMessage runs
 * Evaluate, and DeliverMessages then logs the result, throttles it and publishes it on the event
 * stream once for each enabled channel and Alert-kind sink the alert names. Evaluate carries _isOn
 * from tick to tick, which is what lets a single ended notice follow an alert. The throttle
 * counters change only while delivering.
 */
using Akka.Actor;
using Akka.Event;
using System.Globalization;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.ActorModel.Actors.Alerts;

/// <summary>
/// Watches one device for one device alert: NoValue (no data received) or NoChange (no reading
/// value changed) for TrackDurationInSeconds, evaluated every EvalIntervalInSeconds. Every
/// evaluation while the condition holds yields an alert, and the first one after it clears an
/// ended notice (NotifyWhenEnds); delivery is throttled like AlertEvaluatorActor's.
/// </summary>
public class DeviceAlertEvaluatorActor : ReceiveActor, IWithTimers
{
    private readonly DataCollectorConfig _config;
    private readonly Device _device;
    private readonly DeviceAlert _alert;
    private readonly DateTime _startedOn = DateTime.Now;
    /// <summary>
    /// Local times, compared with DateTime.Now in Evaluate; the UTC copy below is only reported as
    /// LastValueReceivedOn.
    /// </summary>
    private DateTime? _lastReceivedOn;
    private DateTime? _lastChangedOn;
    private DateTimeOffset? _lastReceivedOnUtc;
    /// <summary>
    /// Values of the previous pass keyed unit|reading|index as invariant-culture strings; null
    /// until the first pass for this device.
    /// </summary>
    private Dictionary<string, string>? _lastValues;
    /// <summary>
    /// The alert state at the previous evaluation.
    /// </summary>
    private bool _isOn;
    private DateTime? _lastNotificationSentOn;
    private int _notificationCount;
    private readonly ILoggingAdapter _log = Context.GetLogger();

    public ITimerScheduler? Timers { get; set; }

    public DeviceAlertEvaluatorActor(IServiceProvider sp, DataCollectorConfig config, Device device, DeviceAlert alert)
    {
        _config = config;
        _device = device;
        _alert = alert;

        Receive<CollectorDataMessage>(HandleCollectorDataMessage);
        Receive<EvaluateAlertMessage>(_ => DeliverMessages(Evaluate()));
    }

    private void HandleCollectorDataMessage(CollectorDataMessage message)
    {
        // Readings of other devices are ignored, and so is a null payload, since its null
        // DeviceUid never equals a Guid.
        if (message.Payload?.DeviceUid != _device.Uid)
            return;

        _lastReceivedOn = DateTime.Now;
        _lastReceivedOnUtc = DateTimeOffset.UtcNow;

        // A change is any reading value that differs from the previous pass, or a reading that
        // appears or disappears.
        var values = (message.Payload.Readings ?? new())
            .SelectMany(r => r.Values ?? new(), (r, v) => new { Key = $"{r.UnitUid}|{r.ReadingDefUid}|{v.Index}", v.Value })
            .GroupBy(x => x.Key)
            .ToDictionary(g => g.Key, g => Convert.ToString(g.Last().Value, CultureInfo.InvariantCulture));
        // The first pass for the device always counts as a change, so NoChange starts counting
        // from it; duplicate keys within one pass keep their last value.
        if (_lastValues == null || values.Count != _lastValues.Count ||
            values.Any(x => !_lastValues.TryGetValue(x.Key, out var last) || last != x.Value))
            _lastChangedOn = _lastReceivedOn;
        _lastValues = values;
    }

    private List<DeviceAlertStatusResult> Evaluate()
    {
        // Until the first data (or change) the time is counted from the evaluator's start.
        DateTime since;
        switch (_alert.TriggerWhen)
        {
            case AlertTriggerTypes.NoValue:
                since = _lastReceivedOn ?? _startedOn;
                break;
            case AlertTriggerTypes.NoChange:
                since = _lastChangedOn ?? _startedOn;
                break;
            default:
                // Other trigger types yield no result, so nothing is delivered.
                return null;
        }

        // Example: with TrackDurationInSeconds 300 and data last received at t0, a tick at t0+300
        // s is already on because of >=; a null duration counts as 0, so every tick is on.
        var isOn = DateTime.Now - since >= TimeSpan.FromSeconds(_alert.TrackDurationInSeconds ?? 0);
        var wasOn = _isOn;
        _isOn = isOn;
        // When off, a result comes only if the alert was on at the previous tick and
        // NotifyWhenEnds is set, so one ended notice is sent and later off ticks stay silent.
        if (!isOn && !(wasOn && _alert.NotifyWhenEnds))
            return null;

        return new List<DeviceAlertStatusResult>
        {
            new DeviceAlertStatusResult(_alert)
            {
                TenantId = _config.TenantId,
                DeviceUid = _device.Uid,
                ParentName = _device.Name,
                LastValueReceivedOn = _lastReceivedOnUtc,
                IsAlertEndedNotification = !isOn
            }
        };
    }

    private bool IsThrottling()
    {
        // Throttling needs both a positive period and a positive count; otherwise every batch is
        // delivered.
        if (_alert.ThrottlePeriodInSeconds == null ||
            _alert.ThrottlePeriodInSeconds <= 0 ||
            _alert.ThrottlePeriodMaxNotificationCount == null ||
            _alert.ThrottlePeriodMaxNotificationCount <= 0)
            return false;

        // While WithinWaitInterval holds for the window start, notifications are counted up to the
        // maximum and then blocked; otherwise a new window starts now with count 1. Example with
        // maximum 2: the first sends and opens the window, the second sends, and a third inside
        // the window is throttled.
        if (_lastNotificationSentOn.WithinWaitInterval(_alert.ThrottlePeriodInSeconds))
        {
            if (_notificationCount >= _alert.ThrottlePeriodMaxNotificationCount)
                return true;

            _notificationCount++;
            return false;
        }
        _notificationCount = 1;
        _lastNotificationSentOn = DateTime.Now;
        return false;
    }

    private void DeliverMessages(List<DeviceAlertStatusResult>? alerts)
    {
        if (!alerts.HasItems())
            return;

        foreach (var alert in alerts)
        {
            // Each result is logged even when delivery is then throttled.
            _log.Warning(alert.IsAlertEndedNotification ? "Device alert ended. {alertName} - '{alertConditionText}' for device '{deviceName}'" : "Device alert occured. {alertName} - '{alertConditionText}' for device '{deviceName}'",
                _alert.Name, _alert.ConditionText, _device.Name);
        }

        if (IsThrottling())
        {
            _log.Debug("Throttling device alert {alertName}", _alert.Name);
            return;
        }

        // Only notifications whose ChannelConfigUid matches a configured channel are delivered,
        // and both the channel and the notification must be enabled.
        foreach (var channel in _alert.ChannelNotifications
                     .Join(_config.Channels,
                         notification => notification.ChannelConfigUid,
                         c => c.Uid,
                         (notification, c) => new { notification, c })
                     .Where(a => a.c.Enabled && a.notification.Enabled))
        {
            // The message is published on the event stream, not told, so it reaches whatever
            // subscribes to DeliverDeviceAlertMessageToChannel.
            Context.System.EventStream.Publish(new DeliverDeviceAlertMessageToChannel(
                channel.c,
                alerts,
                "Alert: " + _alert.Name,
                channel.notification.Message,
                channel.notification.RecipientsList));
        }

        // Sinks work the same way but are limited to SinkKinds.Alert, and the sink is addressed by
        // its Uid as a string.
        foreach (var sink in _alert.SinkNotifications
                     .Join(_config.Sinks,
                         notification => notification.SinkConfigUid,
                         sink => sink.Uid,
                         (notification, sink) => new { notification, sink })
                     .Where(a => a.sink.Enabled && a.notification.Enabled && a.sink.SinkKind == SinkKinds.Alert))
        {
            Context.System.EventStream.Publish(new DeliverDeviceAlertMessageToSink(sink.sink.Uid.ToString(), alerts));
        }
    }

    /// <summary>
    /// This overload gives no initial delay, so the first evaluation comes one full interval after
    /// start.
    /// </summary>
    protected override void PreStart()
    {
        // AlertsActor creates this actor only with positive track and evaluation intervals.
        Timers?.StartPeriodicTimer($"EvaluateDeviceAlert_{_alert.Uid}", new EvaluateAlertMessage(_alert.Uid),
            TimeSpan.FromSeconds((double)_alert.EvalIntervalInSeconds!));
    }

    /// <summary>
    /// Akka.DependencyInjection supplies the IServiceProvider, and the other arguments fill the
    /// rest of the constructor.
    /// </summary>
    public static Props CreateProps(ActorSystem sys, DataCollectorConfig config, Device device, DeviceAlert alert)
    {
        return Akka.DependencyInjection.DependencyResolver.For(sys).Props<DeviceAlertEvaluatorActor>(config, device, alert);
    }
}
