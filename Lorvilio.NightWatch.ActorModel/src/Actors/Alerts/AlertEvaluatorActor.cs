/*
 * Watches collector readings for one reading alert, keeps the latest matching payload and,
 * optionally, a rolling chart buffer, and evaluates the alert's status from that payload.
 * Evaluation runs on a periodic timer when the alert has a positive interval, or right after each
 * matching reading when the interval has no value. Any results are logged, then pass through
 * throttling, then an optional remote chart request, and are published on the event stream as one
 * delivery message per enabled channel notification and per enabled alert-kind sink. Handlers
 * share _latestReading, _lastEvaluatedOn and the throttle counters. PostStop cancels the timer and
 * disposes the status manager and scope.
 */
using Akka.Actor;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.Config;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Charts;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.ActorModel.Actors.Alerts;

public class AlertEvaluatorActor : ReceiveActor, IWithTimers
{
    private readonly Microsoft.Extensions.DependencyInjection.IServiceScope? _scope;
    private readonly DataCollectorConfig _config;
    private readonly AlertStatusManager _alertStatusManager;
    private readonly ChartDataManager? _chartDataManager;
    private readonly ReadingAlert _alert;
    /// <summary>
    /// The whole payload of the last batch that held a matching numeric reading. It stays null
    /// until the first match and is what Evaluate receives.
    /// </summary>
    private DataReadingResult? _latestReading;
    private DateTime? _lastEvaluatedOn;
    /// <summary>
    /// Start of the current throttle window. It is fixed at the first notification of a window, so
    /// the window does not slide.
    /// </summary>
    private DateTime? _lastNotificationSentOn;
    private string? _evalAlertTimerKey;
    private readonly NightWatchAppSettings? _settings;
    private int _notificationCount;

    public ITimerScheduler? Timers { get; set; }

    private readonly ILoggingAdapter _log = Context.GetLogger();

    public AlertEvaluatorActor(IServiceProvider sp, DataCollectorConfig config, ReadingAlert alert)
    {
        _scope = sp.CreateScope();
        _alert = alert;
        _config = config;

        _alertStatusManager = new AlertStatusManager(alert);
        _alertStatusManager.PopulateAllUnits(config);

        // The buffer exists only when charts are attached and the point count is positive.
        // Otherwise, pushing readings and generating charts are both skipped.
        _chartDataManager = alert.AttachLatestValuesAsChart && alert.ChartDataPointCount > 0
            ? new ChartDataManager(null, alert.ChartDataPointCount)
            : null;

        _settings = _scope.ServiceProvider.GetService<NightWatchAppSettings>();


        ReceiveAsync<EvaluateAlertMessage>(HandleEvaluateAlertMessage);
        Receive<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEvent);
    }

    private async Task HandleEvaluateAlertMessage(EvaluateAlertMessage message)
    {
        // A timer tick or a self-sent message that falls inside the evaluation interval since the
        // last run is dropped here.
        if (_lastEvaluatedOn.WithinWaitInterval(_alert.EvalIntervalInSeconds))
            return;

        _lastEvaluatedOn = DateTime.Now;
        var alerts = _alertStatusManager.Evaluate(_config, _latestReading);

        await DeliverMessages(alerts);
    }

    private bool IsThrottling()
    {
        // Throttling applies only when both the period and the max count are positive.
        if (_alert.ThrottlePeriodInSeconds == null ||
            _alert.ThrottlePeriodInSeconds <= 0 ||
            _alert.ThrottlePeriodMaxNotificationCount == null ||
            _alert.ThrottlePeriodMaxNotificationCount <= 0)
            return false;

        // Inside the window, each call counts one notification until the max is reached. With a
        // max of 3, calls one to three pass (count 1, 2, 3), and the fourth sees 3 >= 3 and is
        // throttled.
        if (_lastNotificationSentOn.WithinWaitInterval(_alert.ThrottlePeriodInSeconds))
        {
            if (_notificationCount >= _alert.ThrottlePeriodMaxNotificationCount)
                return true;

            _notificationCount++;
            return false;
        }
        // Outside the window, or on the first send, a new window starts with this notification
        // counted as one.
        _notificationCount = 1;
        _lastNotificationSentOn = DateTime.Now;
        return false;
    }

    private async Task DeliverMessages(List<ReadingAlertStatusResult>? alerts)
    {
        if (!alerts.HasItems())
            return;

        LogAlerts(alerts);

        // IsThrottling changes the counters, so it runs once per delivery. It runs after logging,
        // so throttled alerts still appear in the log.
        if (IsThrottling())
        {
            _log.Debug("Throttling alert {alertName}", _alert.Name);
            return;
        }

        // Used for notifications whose unit filter is empty, meaning all configured units.
        var unitIds = _config.GetUnits()?.Select(x => x.Uid).ToList();

        // The inner join drops notifications that point at an unknown channel. It yields one entry
        // per matching notification and channel pair, and both must be enabled.
        var channels = _alert.ChannelNotifications
            .Join(_config.Channels,
                notification => notification.ChannelConfigUid,
                c => c.Uid,
                (notification, c) => new { notification, c })
            .Where(a => a.c.Enabled && a.notification.Enabled)
            .Select(a => new
            {
                Channel = a.c,
                Body = a.notification.Message,
                UnitIds = a.notification.UnitUidsFilterCount == 0 ? unitIds : a.notification.UnitUidsFilter,
                Recipients = a.notification.RecipientsList,
                a.notification.AttachDetails
            })
            .ToList();

        // Charts are requested at most once per delivery, and the same result is shared by every
        // channel.
        var chartPngGeneratedMessage = channels.Any() ? await TryGenerateCharts() : null;

        foreach (var channel in channels)
        {
            // Keys pair each of the channel's units with the alert's reading definition name and a
            // null third part. Only chart series with equal keys are attached.
            var dataKeys = channel.UnitIds?.Select(uid => new ChartDataKey(uid, _alert.ReadingDefinitionName, null));

            var dataPoints = _chartDataManager?.ChartData?.DataPoints?
                .Where(x => dataKeys?.Contains(x.Key) == true)
                .ToDictionary(x => x.Key, x => x.Value.ToList());

            // `with { }` gives each channel its own shallow copy of every aggregate record. This
            // keeps the message from holding the manager's instances.
            var aggregates = _chartDataManager?.ChartData?.Aggregates?
                .Where(x => dataKeys?.Contains(x.Key) == true)
                .ToDictionary(x => x.Key, x => x.Value with { });

            var deliverMessage = new DeliverReadingAlertMessageToChannel(
                channel.Channel,
                alerts,
                "Alert: " + _alert.Name,
                channel.Body,
                channel.Recipients,
                channel.AttachDetails,
                chartPngGeneratedMessage?.UnitCharts,
                dataPoints,
                aggregates);
            // Delivery itself is left to whichever subscriber handles this message type.
            Context.System.EventStream.Publish(deliverMessage);
        }

        // Only sinks of kind Alert receive results, and each gets the full alert list keyed by its
        // uid string.
        foreach (var sink in _alert.SinkNotifications
                     .Join(_config.Sinks,
                         notification => notification.SinkConfigUid,
                         sink => sink.Uid,
                         (notification, sink) => new { notification, sink })
                     .Where(a => a.sink.Enabled && a.notification.Enabled && a.sink.SinkKind == SinkKinds.Alert)
                     .Select(a => new { SinkUid = a.sink.Uid }))
        {
            var deliverMessage = new DeliverReadingAlertMessageToSink(sink.SinkUid.ToString(), alerts);
            Context.System.EventStream.Publish(deliverMessage);
        }
    }

    private void LogAlerts(List<ReadingAlertStatusResult> alerts)
    {
        if (!(alerts?.Count > 0))
            return;

        // Alerts that started are logged before alerts that ended.
        foreach (var alert in alerts.Where(x => !x.IsAlertEndedNotification))
        {
            _log.Warning("Alert occured. {alertName} - '{alertConditionText}' for unit '{alertUnitName}' on '{alertDeviceUid}'. Last value received on {alertLastValueReceivedOn}",
                _alert.Name, _alert.ConditionText, alert.ParentName, alert.DeviceUid, alert.LastValueReceivedOn);
        }
        foreach (var alert in alerts.Where(x => x.IsAlertEndedNotification))
        {
            _log.Warning("Alert ended. {alertName} - '{alertConditionText}' for unit '{alertUnitName}' on '{alertDeviceUid}'. Last value received on {alertLastValueReceivedOn}",
                _alert.Name, _alert.ConditionText, alert.ParentName, alert.DeviceUid, alert.LastValueReceivedOn);
        }
    }

    private async Task<ChartPngGeneratedMessage?> TryGenerateCharts()
    {
        if (_chartDataManager == null)
            return null;

        // Charts need a chart manager, the config switch and a non-blank remote actor path.
        if (_config?.AlertChartsEnabled != true)
            return null;

        if (string.IsNullOrWhiteSpace(_config?.ChartGeneratorRemoteActorPath))
            return null;

        try
        {
            _log.Debug($"TryGenerateCharts Will generate chart for {_alert.Name}");
            var factory = Context.ActorSelection(_config.ChartGeneratorRemoteActorPath);
            // Resolving the path and the Ask each wait up to five seconds. A timeout or any other
            // failure is logged and yields null, so delivery goes on without charts.
            var remote = await factory.ResolveOne(TimeSpan.FromSeconds(5));

            var chartPngMessage = new GenerateChartPngMessage(_chartDataManager.ChartData);
            var chartPngGeneratedMessage = await remote.Ask<ChartPngGeneratedMessage>(chartPngMessage, TimeSpan.FromSeconds(5));
            _log.Debug($"TryGenerateCharts Received chart for {_alert.Name}");
            return chartPngGeneratedMessage;
        }
        catch (Exception ex)
        {
            _log.Error(ex, "Can not call generate chart remote actor");
        }
        return null;
    }

    private void HandleDataReceivedFromCollectorEvent(CollectorDataReceivedEvent message)
    {
        var readingResult = message.Payload;
        // A payload is used only if it has at least one numeric value whose definition name
        // matches the alert's, ignoring case. Otherwise the previous _latestReading is kept.
        if (readingResult?.Readings?.HasItems() != true)
            return;

        var matchingReadings = readingResult.Readings.FilterNumericReadings()
            .SelectMany(r => r.Values.FilterNumericReadingValues(), (r, nv) => new { r, nv })
            .Where(a => a.r.ReadingDefinitionName.Equal_Invariant_CI(_alert.ReadingDefinitionName))
            .Select(a => a.r);

        if (!matchingReadings.Any())
            return;

        _latestReading = message.Payload;
        PushReadingsToChartDataManager(message.Payload);

        // With no interval set, evaluation is queued through the mailbox, not run inline, so it
        // follows this handler.
        if (!_alert.EvalIntervalInSeconds.HasValue)
            Self.Tell(new EvaluateAlertMessage(_alert.Uid));
    }

    private void PushReadingsToChartDataManager(DataReadingResult? readingResult)
    {
        if (_chartDataManager == null)
            return;

        // Units to chart are the alert's filter joined with every channel filter.
        IEnumerable<Guid> unitIds = _alert.UnitUidsFilter.Union(
            _alert.ChannelNotifications.SelectMany(n => n.UnitUidsFilter).Select(x => x)).ToList();

        // An empty filter set falls back to every unit in this payload. The `!` holds because the
        // caller has already checked the readings.
        if (!unitIds.Any())
            unitIds = readingResult!.Readings.Select(x => x.UnitUid).Distinct();

        // One point is pushed per numeric value of a matching reading, for each allowed unit,
        // keeping each value's index.
        foreach (var p in readingResult!.Readings
                     .FilterNumericReadings()
                     .SelectMany(r => r.Values.FilterNumericReadingValues(), (r, nv) => new { r, nv })
                     .Join(unitIds,
                         a => a.r.UnitUid,
                         unitUid => unitUid,
                         (a, unitUid) => new { a, unitUid })
                     .Where(a => a.a.r.ReadingDefinitionName.Equal_Invariant_CI(_alert.ReadingDefinitionName))
                     .Select(a => new
                     {
                         a.a.r.UnitUid,
                         ValueName = a.a.r.ReadingDefinitionName,
                         a.a.nv.Value,
                         a.a.nv.Index,
                         a.a.r.ReceivedOnUtc
                     }))
        {
            _chartDataManager.Push(p.UnitUid, p.ValueName, p.Value, p.ReceivedOnUtc, p.Index);
        }
    }

    protected override void PreStart()
    {
        // A null or non-positive interval starts no timer.
        if (_alert.EvalIntervalInSeconds is null or <= 0)
            return;

        _evalAlertTimerKey = $"EvaluateAlert_{_alert.Uid}";

        var msg = new EvaluateAlertMessage(_alert.Uid);
        // The first tick fires after 1 ms, then repeats every interval. With no scheduler
        // assigned, no timer runs.
        Timers?.StartPeriodicTimer(
            _evalAlertTimerKey,
            msg,
            TimeSpan.FromMilliseconds(1),
            TimeSpan.FromSeconds((double)_alert.EvalIntervalInSeconds)
        );
    }

    protected override void PostStop()
    {
        if (!string.IsNullOrWhiteSpace(_evalAlertTimerKey))
            Timers?.Cancel(_evalAlertTimerKey);

        _alertStatusManager.Dispose();
        _scope?.Dispose();
    }

    public static Props CreateProps(ActorSystem sys, DataCollectorConfig config, ReadingAlert alert)
    {
        // Akka's dependency resolver supplies the IServiceProvider, and config and alert follow as
        // the remaining constructor arguments.
        return Akka.DependencyInjection.DependencyResolver.For(sys).Props<AlertEvaluatorActor>(config, alert);
    }
}
