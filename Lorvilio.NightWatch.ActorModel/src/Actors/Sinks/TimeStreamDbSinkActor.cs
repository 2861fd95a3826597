/*
 * Writes collector readings and alert batches to a TimeStream database through a
 * TimeStreamDbPublishService that the actor builds for itself. The constructor registers three
 * async handlers and then blocks on configuring the database client, storing the outcome in
 * _isReady. Readings are handled only when the sink kind is Integration and _isReady is true, and
 * their failures are caught and logged. Alert messages are handled only when the kind is Alert,
 * the batch is non-empty and the message's SinkUid parses to this sink's Uid. Those alert writes
 * are awaited without a catch.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.NightWatch.ActorModel.Commons;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Data.Services;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks;

public class TimeStreamDbSinkActor : ReceiveActor
{
    private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
    private readonly TimeStreamDbSinkConfig _config;
    private readonly TimeStreamDbPublishService _dbPublishService;
    private readonly Guid _tenantId;
    private readonly Guid _instanceId;
    private readonly IServiceProvider _sp;
    /// <summary>
    /// Set once at the end of the constructor from the client configuration result. Only the
    /// readings handler reads it; the alert handlers do not check it.
    /// </summary>
    private bool _isReady;

    /// <summary>
    /// DependencyResolver supplies sp, and CreateProps supplies the other three arguments in order.
    /// </summary>
    public TimeStreamDbSinkActor(IServiceProvider sp, Guid tenantId, Guid instanceId, TimeStreamDbSinkConfig config)
    {
        _config = config;
        _tenantId = tenantId;
        _instanceId = instanceId;
        _sp = sp;
        var logger = _sp.GetRequiredService<INightWatchLogger>();
        _dbPublishService = new TimeStreamDbPublishService(_config, logger);
        ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEventAsync);
        ReceiveAsync<DeliverReadingAlertMessageToSink>(HandleDeliverReadingAlertMessageToSink);
        ReceiveAsync<DeliverDeviceAlertMessageToSink>(HandleDeliverDeviceAlertMessageToSink);
        // GetResult blocks the constructor until configuration finishes, so the flag is settled
        // before the actor takes its first message. An exception thrown here makes actor creation
        // fail.
        _isReady = _dbPublishService.ConfigureTimeStreamDbAndCreateClient().GetAwaiter().GetResult();
    }

    private async Task HandleDataReceivedFromCollectorEventAsync(CollectorDataReceivedEvent message)
    {
        // Readings are dropped without a log entry when this sink is not an Integration sink.
        if (_config.SinkKind != SinkKinds.Integration)
        {
            return;
        }

        // A sink whose client could not be configured logs every incoming reading batch as an
        // error and skips it.
        if (!_isReady)
        {
            _log.Error("Can not publish readings to TimeStreamDb. Configuration was not published to TimeStreamDb. " +
                       $"TenantId={_tenantId}");
            return;
        }

        if (message is null || message.Payload is null)
        {
            _log.Error(
                $"Can not publish readings to TimeStreamDb. Message or NumericReadingResult is null. TenantId={_tenantId}");
            return;
        }

        try
        {
            _log.Info("Will publish reading values to the TimeStreamDb. TenantId={tenantId}. InstanceId={instanceId}", _tenantId, _instanceId);
            // A false result means not all readings were written, and it is logged together with
            // the config.
            var success = await _dbPublishService.PublishValuesAsync(message.Payload);
            if (!success)
            {
                _log.Error($"Some readings were not saved to the TimeStreamDb. TenantId={_tenantId}. {_config}");
            }
        }
        catch (Exception e)
        {
            // Catching here keeps a failed write from escaping the handler, so the actor carries
            // on with the next message.
            _log.Error(e, $"Error while saving readings to TimeStreamDb. TenantId={_tenantId}. {_config}");
        }
    }

    private async Task HandleDeliverReadingAlertMessageToSink(DeliverReadingAlertMessageToSink message)
    {
        if (_config.SinkKind != SinkKinds.Alert)
        {
            _log.Debug($"{Self.Path.Name} received DeliverReadingAlertMessageToSink but " +
                       $"sink kind is not Alert. Will not publish to TimeStreamDb. TenantId={_tenantId}");
            return;
        }

        if (message is null)
        {
            _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
            return;
        }

        if (!message.Alerts.HasItems())
        {
            _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
            return;
        }

        // When SinkUid does not parse, the result of TryParse is ignored and uid keeps the default
        // Guid. The comparison below then drops messages meant for another sink.
        Guid.TryParse(message.SinkUid, out var uid);
        if (_config.Uid != uid)
        {
            _log.Debug($"{GetType().Name} - {uid} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }

        // The alert status results are converted to the form the publish service saves. The check
        // that follows covers a conversion that comes back null or empty.
        var alerts = message.Alerts.FromAlertStatusResults();

        if (!alerts.HasItems())
        {
            _log.Debug("Can not publish alerts to RabbitMQ. Alerts transformation returned empty or null list. " +
                       $"TenantId={_tenantId}");
            return;
        }

        // This call has no try/catch, so an exception from SaveReadingAlerts escapes the handler
        // to the actor's supervisor.
        await _dbPublishService.SaveReadingAlerts(alerts);
    }

    /// <summary>
    /// Runs the same guard sequence as the reading-alert handler but ends by calling
    /// SaveDeviceAlerts.
    /// </summary>
    private async Task HandleDeliverDeviceAlertMessageToSink(DeliverDeviceAlertMessageToSink message)
    {
        if (_config.SinkKind != SinkKinds.Alert)
        {
            _log.Debug($"{Self.Path.Name} received DeliverDeviceAlertMessageToSink but " +
                       $"sink kind is not Alert. Will not publish to TimeStreamDb. TenantId={_tenantId}");
            return;
        }

        if (message is null)
        {
            _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
            return;
        }

        if (!message.Alerts.HasItems())
        {
            _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
            return;
        }

        Guid.TryParse(message.SinkUid, out var uid);
        if (_config.Uid != uid)
        {
            _log.Debug($"{GetType().Name} - {uid} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }

        var alerts = message.Alerts.FromAlertStatusResults();

        if (!alerts.HasItems())
        {
            _log.Debug("Can not publish alerts to RabbitMQ. Alerts transformation returned empty or null list. " +
                       $"TenantId={_tenantId}");
            return;
        }

        await _dbPublishService.SaveDeviceAlerts(alerts);
    }

    /// <summary>
    /// The Props are built through Akka dependency injection, so the IServiceProvider is prepended
    /// to tenantId, instanceId and config when the actor is created.
    /// </summary>
    public static Props CreateProps(ActorSystem sys, Guid tenantId, Guid instanceId, TimeStreamDbSinkConfig config) =>
        DependencyResolver
            .For(sys)
            .Props<TimeStreamDbSinkActor>(tenantId, instanceId, config);
}
