/*
 * An Akka receive actor that writes one tenant's collector configuration, reading values, external
 * work orders and alerts to ReThinkDb, all through a single ReThinkDbPublishService built from the
 * sink config. The constructor registers the async message handlers and then starts work-order
 * subscriber child actors from the enabled subscriber configs. Readings are written only after a
 * configuration publish has succeeded, as tracked by _isReady, so
 * PublishCollectorConfigToDatabaseMessage has to arrive before CollectorDataReceivedEvent can take
 * effect. The sink kind decides which handlers act: Integration for readings and Alert for alerts.
 * Qualifying work orders are also re-published on the system event stream as CycleUpdateMessage.
 */
using Akka.Actor;
using Akka.Event;
using Akka.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;

using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Data.Services;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.WorkOrderConsumers;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks;

public class ReThinkDbSinkActor : ReceiveActor
{
    #region Props
    /// <summary>
    /// Built once in the constructor from the config and the resolved logger, and shared by every
    /// handler.
    /// </summary>
    private readonly ReThinkDbPublishService _dbPublishService;
    private readonly ReThinkDbSinkConfig? _config;
    private readonly ActorSystem _system;
    private readonly IServiceProvider? _sp;
    private readonly Guid _tenantId;
    private readonly Guid _instanceId;
    /// <summary>
    /// False until a configuration publish completes, and reset to false at the start of each
    /// publish. A failed republish therefore blocks readings until a later publish succeeds.
    /// </summary>
    private bool _isReady;

    /// <summary>
    /// Re-evaluated on each access. It is null when the config or its WorkOrderSubscribers list is
    /// null, and otherwise holds only the enabled entries.
    /// </summary>
    private List<MqConfigBase>? _workOrderSubscriberConfigs =>
        _config?.WorkOrderSubscribers?.Where(x => x.Enabled).ToList();
    private readonly ILoggingAdapter _log = Context.GetLogger();
    /// <summary>
    /// Passed to CreateWorkOrderSubscriberActors together with the enabled configs at the end of
    /// the constructor.
    /// </summary>
    private Dictionary<string, IActorRef> _workOrderSubscribers = new();
    #endregion

    public ReThinkDbSinkActor(
        IServiceProvider sp,
         Guid tenantId,
         Guid instanceId,

        ReThinkDbSinkConfig? config)
    {
        _config = config;
        _system = Context.System;
        _sp = sp;
        _tenantId = tenantId;
        _instanceId = instanceId;

        // GetRequiredService throws if INightWatchLogger is not registered, which makes actor
        // construction fail.
        var nwLogger = _sp.GetRequiredService<INightWatchLogger>();

        _dbPublishService = new ReThinkDbPublishService(_config!, nwLogger);

        //Message handlers
        ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEventAsync);

        ReceiveAsync<PublishCollectorConfigToDatabaseMessage>(HandlePublishConfigurationToDbSinkMessageAsync);

        ReceiveAsync<MqWorkOrderMessage>(HandleMqWorkOrderMessageAsync);

        ReceiveAsync<DeliverReadingAlertMessageToSink>(HandleDeliverReadingAlertMessageToSink);

        ReceiveAsync<DeliverDeviceAlertMessageToSink>(HandleDeliverDeviceAlertMessageToSink);

        // Runs after all handlers are registered, using the enabled subscriber configs computed at
        // this moment.
        Context.CreateWorkOrderSubscriberActors(_tenantId, _workOrderSubscriberConfigs, _workOrderSubscribers);
    }

    private async Task HandlePublishConfigurationToDbSinkMessageAsync(PublishCollectorConfigToDatabaseMessage message)
    {
        // Cleared before validation, so even a null or invalid message leaves the actor not ready.
        _isReady = false;
        if (message?.Config is null)
        {
            _log.Error($"{nameof(HandlePublishConfigurationToDbSinkMessageAsync)}: Message or configuration of the message is null. TenantId={_tenantId}");
            // This early return skips the NoopMessage reply below, so the sender gets no answer in
            // this case.
            return;
        }
        try
        {
            // The database and tables are ensured before the configuration is written into them.
            _dbPublishService.CreateDbAnTablesIfNotExist();
            _log.Info("Will publish devices, units and reading definitions to the ReThinkDb. TenantId={tenantId}. InstanceId={instanceId}", _tenantId, _instanceId);

            await _dbPublishService.PublishConfigAsync(message.Config);

            _isReady = true;
        }
        catch (Exception exc)
        {
            _log.Error(exc, $"Can not publish collector configuration to the ReThinkDb {_config!.Name}. TenantId={_tenantId}");
        }
        // Sent after both success and failure. The reply carries no outcome; only _isReady records
        // whether the publish worked.
        Sender.Tell(new NoopMessage());
    }

    private async Task HandleDataReceivedFromCollectorEventAsync(CollectorDataReceivedEvent message)
    {
        // Checked before readiness, so a non-Integration sink drops readings without logging an
        // error.
        if (_config!.SinkKind != SinkKinds.Integration)
        {
            return;
        }

        if (!_isReady)
        {
            _log.Error($"Can not publish readings to ReThinkDb. Configuration was not published to ReThinkDb. TenantId={_tenantId}");
            return;
        }

        if (message is null || message.Payload is null)
        {
            _log.Error($"Can not publish readings to ReThinkDb. Message or NumericReadingResult is null. TenantId={_tenantId}");
            return;
        }
        try
        {
            _log.Info("Will publish reading values to the ReThinkDb. TenantId={tenantId}. InstanceId={instanceId}", _tenantId, _instanceId);

            // A false result means some values were not saved. It is only logged, with no retry.
            var success = await _dbPublishService.PublishValuesAsync(message.Payload);
            if (!success)
            {
                _log.Error($"Some readings were not saved to the ReThinkDb. TenantId={_tenantId}. {_config}");
            }
        }
        catch (Exception exc)
        {
            _log.Error(exc, $"Error while saving readings to ReThinkDb. TenantId={_tenantId}. {_config}");
        }
    }

    private async Task HandleMqWorkOrderMessageAsync(MqWorkOrderMessage message)
    {
        // Keeps only the work orders whose unit belongs to this tenant and instance. A null
        // message or payload yields null, which is still handed to PersistWorkOrder.
        var payload = message?.Payload
                            ?.Where(x => x.Unit.TenantId == _tenantId && x.Unit.InstanceId == _instanceId)
                            ?.ToList();

        _log.Info($"{nameof(ReThinkDbSinkActor)}: External work orders will be persisted to ReThinkDb. TenantId={_tenantId}");

        try
        {
            await _dbPublishService.PersistWorkOrder(payload);
        }
        catch (Exception exc)
        {
            _log.Error(exc, $"Error while saving external work orders to ReThinkDb. TenantId={_tenantId}");
            // A failed persist ends the handler here, so nothing reaches the event stream.
            return;
        }

        // Both StockCycle flags must be true, and a null StockCycle counts as false. For example,
        // with three orders (one with no StockCycle, one valid but not an undefined-stoppage
        // signal, one with both flags set), only the last is published.
        var stockcycles = payload?.Where(x => x?.StockCycle?.IsValid ?? false)
                                   .Where(x => x?.StockCycle?.IsValidCycleSignalForUndefinedStoppage ?? false)
                                   .Select(x => x)
                                   ?.ToList();

        if (stockcycles?.Count > 0)
        {
            _log.Info($"{nameof(ReThinkDbSinkActor)}: External work orders will be published to event stream. TenantId={_tenantId}");
            var outcomingMessage = new Models.Messages.CycleUpdateMessage
            {
                WorkOrders = stockcycles
            };
            // Any subscriber to CycleUpdateMessage on the actor system's event stream receives the
            // filtered orders.
            _system.EventStream.Publish(outcomingMessage);
        }
    }

    /// <summary>
    /// Checks run in this order: sink kind, null message, empty alerts, target sink Uid, then the
    /// transformation result. Any failed check logs at Debug level and drops the message.
    /// </summary>
    private async Task HandleDeliverReadingAlertMessageToSink(DeliverReadingAlertMessageToSink message)
    {
        if (_config!.SinkKind != SinkKinds.Alert)
        {
            _log.Debug($"{Self.Path.Name} received DeliverReadingAlertMessageToSink but sink kind is not Alert. Will not publish to ReThinkDb. TenantId={_tenantId}");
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

        // The TryParse result is ignored. A failed parse leaves the default Guid, which is then
        // compared against the config Uid like any other value.
        Guid.TryParse(message.SinkUid, out var sinkUid);
        if (_config.Uid != sinkUid)
        {
            _log.Debug($"{GetType().Name} - {sinkUid} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }

        var transformedAlerts = message.Alerts.FromAlertStatusResults();
        if (!transformedAlerts.HasItems())
        {
            _log.Debug($"Can not publish alerts to RabbitMQ. Alerts transformation returned empty or null list. TenantId={_tenantId}");
            return;
        }

        await _dbPublishService.SaveReadingAlerts(transformedAlerts);
    }

    /// <summary>
    /// Applies the same checks in the same order as the reading-alert handler and differs only in
    /// the final save call.
    /// </summary>
    private async Task HandleDeliverDeviceAlertMessageToSink(DeliverDeviceAlertMessageToSink message)
    {
        if (_config!.SinkKind != SinkKinds.Alert)
        {
            _log.Debug($"{Self.Path.Name} received DeliverDeviceAlertMessageToSink but sink kind is not Alert. Will not publish to ReThinkDb. TenantId={_tenantId}");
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

        Guid.TryParse(message.SinkUid, out var sinkUid);
        if (_config.Uid != sinkUid)
        {
            _log.Debug($"{GetType().Name} - {sinkUid} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }

        var transformedAlerts = message.Alerts.FromAlertStatusResults();
        if (!transformedAlerts.HasItems())
        {
            _log.Debug($"Can not publish alerts to RabbitMQ. Alerts transformation returned empty or null list. TenantId={_tenantId}");
            return;
        }

        await _dbPublishService.SaveDeviceAlerts(transformedAlerts);
    }

    /// <summary>
    /// DependencyResolver supplies the IServiceProvider. The remaining constructor arguments are
    /// passed positionally and must stay in the order tenantId, instanceId, config.
    /// </summary>
    public static Props CreateProps(ActorSystem sys,

        Guid tenantId,
        Guid instanceId,
         ReThinkDbSinkConfig config)
    {
        Props props = DependencyResolver
                    .For(sys)
                    .Props<ReThinkDbSinkActor>(tenantId,
                                                instanceId,
                                                 config);
        return props;
    }
}
