/*
 * Runs a parent actor that creates one child actor for each enabled sink definition in a data
 * collector configuration and connects each child to one of two delivery paths. When a
 * StartSinksMessages arrives, it stores the configuration, runs the creator for each sink type in
 * turn, and then sends the configuration to the database-style children. Children of Integration
 * kind are subscribed to CollectorDataReceivedEvent on the system event stream, so collected data
 * reaches them without passing through this actor. Children of Alert kind are kept in a map keyed
 * by sink uid, and the two alert handlers forward alert messages to the matching child by that
 * key. The DI scope opened at construction lasts until the actor stops.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.NightWatch.ActorModel.Actors.Sinks;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Sinks;
using KafkaSinkActor = Lorvilio.NightWatch.ActorModel.Actors.Sinks.KafkaSinkActor;
using MongoDbSinkActor = Lorvilio.NightWatch.ActorModel.Actors.Sinks.MongoDbSinkActor;
using RedisSinkActor = Lorvilio.NightWatch.ActorModel.Actors.Sinks.RedisSinkActor;

namespace Lorvilio.NightWatch.ActorModel.Actors;

/// <summary>
/// create and manage publishers actors
/// responsible to route messages to publishers
/// </summary>
public class SinksActor : ReceiveActor
{
    #region Fields
    /// <summary>
    /// Opened from the injected provider in the constructor and disposed in PostStop, so anything
    /// scoped to it lasts exactly as long as this actor.
    /// </summary>
    private readonly IServiceScope _scope;
    /// <summary>
    /// Created in a field initializer, which runs while Akka constructs the actor, so Context is
    /// available for the logger here.
    /// </summary>
    private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
    /// <summary>
    /// Children that receive the collector configuration after start-up, each paired with its actor
    /// class. PublishConfigurationToDb reads the class to choose which configuration message to
    /// send. Only the Database, ReThinkDb, MongoDb and EasyThings creators add entries.
    /// </summary>
    private List<(IActorRef, Type)> _dbPublisherActors = new();
    /// <summary>
    /// Keys are the text of each sink Uid's ToString and are compared with the default
    /// case-sensitive string comparison, so an alert's SinkUid must match that text exactly. Add
    /// throws on a key that is already present, so two Alert sinks with equal Uids make the start
    /// handler throw.
    /// </summary>
    private Dictionary<string, IActorRef> _alertSinkActors = new(); // Used for routing of alerts. Parsed from sink uid -> actor

    #endregion Fields

    #region C-Tor
    /// <summary>
    /// The DI resolver in CreateProps supplies the service provider. The constructor only registers
    /// handlers; no child exists until StartSinksMessages arrives, so any alert received before
    /// then finds an empty map and is dropped with a debug log.
    /// </summary>
    public SinksActor(IServiceProvider sp)
    {
        _scope = sp.CreateScope();

        // The handler creates children with fixed names, so handling this message a second time
        // would ask ActorOf for names that are already taken, and Akka rejects those with an
        // exception.
        Receive<StartSinksMessages>(HandleStartSinksMessages);

        Receive<DeliverReadingAlertMessageToSink>(HandleDeliverReadingAlertMessageToSink); // Deliver alert to specific sink

        Receive<DeliverDeviceAlertMessageToSink>(HandleDeliverDeviceAlertMessageToSink); // Deliver alert to specific sink
    }
    #endregion C-Tor

    #region Callbacks
    #region StartSinkr
    /// <summary>
    /// Set only by HandleStartSinksMessages. Every creator method and PublishConfigurationToDb
    /// stops with an error log while this is null.
    /// </summary>
    private DataCollectorConfig _config;

    /// <summary>
    /// Copied from the configuration at start. Both ids appear in log lines, and most creators pass
    /// them into the props of each child.
    /// </summary>
    private Guid _tenantId;
    private Guid _instanceId;

    /// <summary>
    /// The order of steps matters. The creators fill _dbPublisherActors, and
    /// PublishConfigurationToDb then walks that list, so the configuration is sent only after every
    /// database-style child exists.
    /// </summary>
    private void HandleStartSinksMessages(StartSinksMessages message)
    {
        // Must be stored before the creators run, because every creator reads _config, _tenantId
        // and _instanceId.
        _config = message.Config;
        _tenantId = _config.TenantId;
        _instanceId = _config.InstanceId;
        CreatePublisherActors();
        PublishConfigurationToDb();
    }

    /// <summary>
    /// Forward the alert to the actor that is responsible for the sink.
    /// </summary>
    /// <param name="message"></param>
    private void HandleDeliverReadingAlertMessageToSink(DeliverReadingAlertMessageToSink message)
    {
        // Each guard ends with a debug log and returns without replying. The checks run in this
        // order: a null message, then an Alerts collection that fails HasItems, then a sink uid
        // that is not in the map.
        if (message == null)
        {
            _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
            return;
        }
        if (!message.Alerts.HasItems())
        {
            _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
            return;
        }
        // Alerts are routed only to sinks registered as Alert kind. Database, EasyThings, DCAS
        // Energy, DCAS Panel and OPC UA sinks are never registered here, so alerts for them are
        // dropped with a debug log.
        var alertSinkUid = message.SinkUid;
        // Lookup is by exact string. For example, a sink whose Uid prints as abc is reachable only
        // by a message whose SinkUid is exactly abc; a message with ABC is dropped here.
        if (!_alertSinkActors.ContainsKey(alertSinkUid))
        {
            _log.Debug($"{GetType().Name} - {alertSinkUid} not registered. TenantId={_tenantId}");
            return;
        }
        var actor = _alertSinkActors[alertSinkUid];
        if (actor == null)
        {
            _log.Debug($"{GetType().Name} - Message does not contain any alerts created. TenantId={_tenantId}");
            return;
        }
        // Forward keeps the original sender, so any reply from the sink actor goes straight to
        // whoever sent the alert rather than to this actor.
        actor.Forward(message);
    }

    /// <summary>
    /// Forward the alert to the actor that is responsible for the sink.
    /// </summary>
    /// <param name="message"></param>
    private void HandleDeliverDeviceAlertMessageToSink(DeliverDeviceAlertMessageToSink message)
    {
        // Uses the same checks and routing as the reading-alert handler. Both alert types share
        // the one uid map, so any sink registered as Alert receives both device and reading
        // alerts.
        if (message == null)
        {
            _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
            return;
        }
        if (!message.Alerts.HasItems())
        {
            _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
            return;
        }
        var alertSinkUid = message.SinkUid;
        if (!_alertSinkActors.ContainsKey(alertSinkUid))
        {
            _log.Debug($"{GetType().Name} - {alertSinkUid} not registered. TenantId={_tenantId}");
            return;
        }
        var actor = _alertSinkActors[alertSinkUid];
        if (actor == null)
        {
            _log.Debug($"{GetType().Name} - Message does not contain any alerts created. TenantId={_tenantId}");
            return;
        }
        actor.Forward(message);
    }

    #endregion StartSinkr

    /// <summary>
    /// Akka stops this actor's children as part of stopping it, so disposing the scope here ends it
    /// along with the whole sink tree.
    /// </summary>
    protected override void PostStop()
    {
        _scope?.Dispose();
    }

    #endregion Callbacks'

    #region Functionality
    /// <summary>
    /// Creates actors for publishing config files
    /// 
    /// </summary>
    private void CreatePublisherActors()
    {
        // Each creator depends only on _config and the two ids, not on the others. This order
        // fixes the order of log lines and the order of entries in _dbPublisherActors: Database,
        // then EasyThings, ReThinkDb and MongoDb. That in turn sets the order in which the
        // configuration messages are sent.
        CreateMqttSinkActors();
        CreateRedisSinkActors();
        CreateRabbitSinkActors();
        CreateInfluxSinkActors();
        CreateDatabaseSinkActors();
        CreateDcasEnergySinkActors();
        CreateWebHookSinkActors();
        CreateOpcUaSinkActors();
        CreateDcasPanelSinkActors();
        CreateEasyThingsSinkActor();
        CreateReThinkDbSinkActors();
        CreateKafkaSinkActors();
        CreateMongoDbSinkActors();
        CreateTimeStreamDbSinkActors();
        CreateAzureServiceBusSinkActors();
    }

    /// <summary>
    /// Create Mqtt sink actors.
    /// </summary>
    private void CreateMqttSinkActors()
    {
        // Most creators share this flow: log, stop if there is no configuration, stop if no sink
        // is enabled, and otherwise create a child for each enabled sink and connect it according
        // to its kind.
        _log.Info($"Creating MQTT sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create MQTT sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        // The Any check runs before the loop so that a list with no enabled sinks produces a
        // single info line instead of a silent empty loop.
        if (!_config.MqttSinks.Any(x => x.Enabled))
        {
            _log.Info($"No MQTT sink definitions found in configuration. Will not create MQTT sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.MqttSinks.Where(x => x.Enabled))
        {
             var actorProps = MqttSinkActor.CreateProps(Context.System, _tenantId, _instanceId, sinkConfig);
             // The child name is the type prefix followed by the Uid. Names are unique among
             // siblings only while Uids are unique within the MQTT list, and the sink_mqtt_ prefix
             // keeps an MQTT child apart from sinks of other types that share its Uid.
             var sinkActor = Context.ActorOf(actorProps, $"sink_mqtt_{sinkConfig.Uid}");
            // The sink's kind chooses the path. Alert sinks are reached only through the uid map
            // and Integration sinks only through the event stream; a sink of any other kind gets a
            // child actor that neither path reaches.
            if (sinkConfig.SinkKind == SinkKinds.Alert)
            {
                _alertSinkActors.Add(sinkConfig.Uid.ToString(), sinkActor);
            }
            else if (sinkConfig.SinkKind == SinkKinds.Integration)
            {
                // This subscribes on the actor system's event stream, so the child receives every
                // CollectorDataReceivedEvent published anywhere in the system, not only events
                // passing through this actor.
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created MQTT {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }
    /// <summary>
    /// Follows the MQTT flow for Azure Service Bus sinks. Children are named sink_azureservicebus_
    /// followed by the Uid, and routing is by kind in the same way.
    /// </summary>
    private void CreateAzureServiceBusSinkActors()
    {
        _log.Info($"Creating AzureServiceBus sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create AzureServiceBus sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.AzureServiceBusSinks.Any(x => x.Enabled))
        {
            _log.Info($"No AzureServiceBus sink definitions found in configuration. Will not create AzureServiceBus sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.AzureServiceBusSinks.Where(x => x.Enabled))
        {
            var actorProps = AzureServiceBusSinkActor.CreateProps(Context.System, _tenantId, _instanceId, sinkConfig);
            var sinkActor = Context.ActorOf(actorProps, $"sink_azureservicebus_{sinkConfig.Uid}");
            if (sinkConfig.SinkKind == SinkKinds.Alert)
            {
                _alertSinkActors.Add(sinkConfig.Uid.ToString(), sinkActor);
            }
            else if (sinkConfig.SinkKind == SinkKinds.Integration)
            {
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created AzureServiceBus {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }

    /// <summary>
    /// Create Redis sink actors.
    /// </summary>
    private void CreateRedisSinkActors()
    {
        // Follows the MQTT flow, except that the props carry chart reading definitions, or null,
        // as a fifth argument.
        _log.Info($"Creating Redis sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create Redis sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.RedisSinks.Any(x => x.Enabled))
        {
            _log.Info($"No Redis sink definitions found in configuration. Will not create Redis sink actors. TenantId={_tenantId}");
            return;
        }
        // Computed once, and only after at least one Redis sink is known to be enabled. Every
        // Redis sink that qualifies receives this same result.
        var readingDefinitions = _config.GetDistinctChardReadingDeifinitons(); // special handling for Redis sinks
        foreach (var sinkConfig in _config.RedisSinks.Where(x => x.Enabled))
        {
            // Chart reading definitions go only to Integration sinks with PublishChartData set. All other
            // Redis sinks get null.
            var readingDeiftinitionsToPublish = (sinkConfig.SinkKind == SinkKinds.Integration && sinkConfig.PublishChartData) ? readingDefinitions : null;
            var actorProps = RedisSinkActor.CreateProps(Context.System, _tenantId, _instanceId, sinkConfig, readingDeiftinitionsToPublish);
            var sinkActor = Context.ActorOf(actorProps, $"sink_redis_{sinkConfig.Uid}");
            if (sinkConfig.SinkKind == SinkKinds.Alert)
            {
                _alertSinkActors.Add(sinkConfig.Uid.ToString(), sinkActor);
            }
            else if (sinkConfig.SinkKind == SinkKinds.Integration)
            {
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created Redis {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }

    /// <summary>
    /// Create RabbitMQ sink actors.
    /// </summary>
    private void CreateRabbitSinkActors()
    {
        // Follows the MQTT flow for RabbitMQ sinks, with the sink_rabbit_ name prefix.
        _log.Info($"Creating RabbitMQ sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create RabbitMQ sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.RabbitSinks.Any(x => x.Enabled))
        {
            _log.Info($"No RabbitMQ sink definitions found in configuration. Will not create RabbitMQ sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.RabbitSinks.Where(x => x.Enabled))
        {
            var actorProps = RabbitSinkActor.CreateProps(Context.System, _tenantId, _instanceId, sinkConfig);
            var sinkActor = Context.ActorOf(actorProps, $"sink_rabbit_{sinkConfig.Uid}");
            if (sinkConfig.SinkKind == SinkKinds.Alert)
            {
                _alertSinkActors.Add(sinkConfig.Uid.ToString(), sinkActor);
            }
            else if (sinkConfig.SinkKind == SinkKinds.Integration)
            {
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created RabbitMQ {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }

    /// <summary>
    /// Create WebHook sink actors.
    /// </summary>
    private void CreateWebHookSinkActors()
    {
        // Unlike most creators, this one builds props from the system and the sink configuration
        // alone; the tenant and instance ids are not passed to WebHook children.
        _log.Info($"Creating WebHook sink actors. TenantId={_tenantId}");

        if (_config == null)
        {
            _log.Error($"Can not create WebHook sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.WebHookSinks.Any(x => x.Enabled))
        {
            _log.Info($"No WebHook sink definitions found in configuration. Will not create WebHook sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var webHookSinkConfig in _config.WebHookSinks.Where(x => x.Enabled))
        {
            var actorProps = WebHookSinkActor.CreateProps(Context.System, webHookSinkConfig);
            var webHookPublisherActor = Context.ActorOf(actorProps, $"sink_webhook_{webHookSinkConfig.Uid}");
            if (webHookSinkConfig.SinkKind == SinkKinds.Alert)
            {
                _alertSinkActors.Add(webHookSinkConfig.Uid.ToString(), webHookPublisherActor);
            }
            else if (webHookSinkConfig.SinkKind == SinkKinds.Integration)
            {
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(webHookPublisherActor);
            }
            _log.Info($"Created WebHook {webHookSinkConfig.SinkKind} Sink: {webHookSinkConfig.Name}. TenantId={_tenantId}");
        }
    }

    /// <summary>
    /// Create Database sink actors.
    /// </summary>
    private void CreateDatabaseSinkActors()
    {
        // Every enabled Database sink is added to _dbPublisherActors whatever its kind, so each
        // one receives the collector configuration at start-up even if it never receives readings.
        _log.Info($"Creating Database sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create Database sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.DatabaseSinks.Any(x => x.Enabled))
        {
            _log.Info($"No Database sink definitions found in configuration. Will not create sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.DatabaseSinks.Where(x => x.Enabled))
        {
            var actorProps = DatabaseSinkActor.CreateProps(Context.System, _tenantId, _instanceId, sinkConfig);
            // Children are named sink_modbusdatadb_ followed by the Uid, so Uids must be unique
            // among Database sinks.
            var sinkActor = Context.ActorOf(actorProps, $"sink_modbusdatadb_{sinkConfig.Uid}");
            _dbPublisherActors.Add((sinkActor, typeof(DatabaseSinkActor)));
            // With DoNotPublishValues set, the actor exists only to receive the configuration.
            // Database sinks are never registered for alerts, even when their kind is Alert.
            if (sinkConfig.SinkKind == SinkKinds.Integration && !sinkConfig.DoNotPublishValues)
            {
                // Reached only for Integration sinks that publish values. For example, an enabled
                // Integration sink with DoNotPublishValues true gets a child and the
                // configuration, but no readings.
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created Database {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }
    /// <summary>
    /// Create ReThinkDb sink actors.
    /// </summary>
    private void CreateReThinkDbSinkActors()
    {
        // ReThinkDb sinks play both roles. Every enabled one is listed for the configuration
        // upload, and it is also routed by kind like the messaging sinks, so an Alert-kind
        // ReThinkDb sink receives both the configuration and alerts.
        _log.Info($"Creating ReThinkDb sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create ReThinkDb sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.ReThinkDbSinks.Any(x => x.Enabled))
        {
            _log.Info($"No ReThinkDb sink definitions found in configuration. Will not create sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.ReThinkDbSinks.Where(x => x.Enabled))
        {
            var actorProps = ReThinkDbSinkActor.CreateProps(Context.System, _tenantId, _instanceId, sinkConfig);
            var sinkActor = Context.ActorOf(actorProps, $"sink_rethinkdb_{sinkConfig.Uid}");
            // The ReThinkDbSinkActor tag makes start-up send this child a
            // PublishCollectorConfigToDatabaseMessage.
            _dbPublisherActors.Add((sinkActor, typeof(ReThinkDbSinkActor)));
            if (sinkConfig.SinkKind == SinkKinds.Alert)
            {
                _alertSinkActors.Add(sinkConfig.Uid.ToString(), sinkActor);
            }
            else if (sinkConfig.SinkKind == SinkKinds.Integration)
            {
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created ReThinkDb {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }

    /// <summary>
    /// Create MongoDb sink actors.
    /// </summary>
    private void CreateMongoDbSinkActors()
    {
        // Handled like the ReThinkDb creator: listed for the configuration upload and routed by
        // kind, with the sink_mongodb_ name prefix.
        _log.Info($"Creating MongoDb sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create MongoDb sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.MongoDbSinks.Any(x => x.Enabled))
        {
            _log.Info($"No MongoDb sink definitions found in configuration. Will not create sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.MongoDbSinks.Where(x => x.Enabled))
        {
            var actorProps = MongoDbSinkActor.CreateProps(Context.System, _tenantId, _instanceId, sinkConfig);
            var sinkActor = Context.ActorOf(actorProps, $"sink_mongodb_{sinkConfig.Uid}");
            // PublishConfigurationToDb maps the MongoDbSinkActor tag to the same database
            // configuration message that Database and ReThinkDb children receive.
            _dbPublisherActors.Add((sinkActor, typeof(MongoDbSinkActor)));
            if (sinkConfig.SinkKind == SinkKinds.Alert)
            {
                _alertSinkActors.Add(sinkConfig.Uid.ToString(), sinkActor);
            }
            else if (sinkConfig.SinkKind == SinkKinds.Integration)
            {
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created MongoDb {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }

    /// <summary>
    /// Create EasyThings sink actors.
    /// </summary>
    private void CreateEasyThingsSinkActor()
    {
        // Handled like Database sinks. The sink is always listed for the configuration upload and
        // never added to the alert map, and it is subscribed to readings only when it is an
        // Integration sink without DoNotPublishValues.
        _log.Info($"Creating EasyThings sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create EasyThings sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.EasyThingsDataSinks.Any(x => x.Enabled))
        {
            _log.Info($"No EasyThings sink definitions found in configuration. Will not create sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.EasyThingsDataSinks.Where(x => x.Enabled))
        {
            var actorProps = EasyThingsSinkActor.CreateProps(Context.System, _tenantId, _instanceId, sinkConfig);
            var sinkActor = Context.ActorOf(actorProps, $"sink_easythings_{sinkConfig.Uid}");
            // The EasyThingsSinkActor tag makes start-up send
            // PublishCollectorConfigToEasyThingsMessage. EasyThings is the only child type that
            // receives this message.
            _dbPublisherActors.Add((sinkActor, typeof(EasyThingsSinkActor)));
            if (sinkConfig.SinkKind == SinkKinds.Integration && !sinkConfig.DoNotPublishValues)
            {
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created EasyThings {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }
    /// <summary>
    /// Create Influd sink actors.
    /// </summary>
    private void CreateInfluxSinkActors()
    {
        // Follows the MQTT routing. The props receive the whole collector configuration in place
        // of the instance id, so an InfluxDB child can read settings beyond its own sink entry.
        _log.Info($"Creating InfluxDB sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create InfluxDB sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.InfluxDbSinks.Any(x => x.Enabled))
        {
            _log.Info($"No InfluxDB sink definitions found in configuration. Will not create InfluxDB sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.InfluxDbSinks.Where(x => x.Enabled))
        {
            var actorProps = InfluxSinkActor.CreateProps(Context.System, _tenantId, _config, sinkConfig);
            var sinkActor = Context.ActorOf(actorProps, $"sink_influxdb_{sinkConfig.Uid}");
            if (sinkConfig.SinkKind == SinkKinds.Alert)
            {
                _alertSinkActors.Add(sinkConfig.Uid.ToString(), sinkActor);
            }
            else if (sinkConfig.SinkKind == SinkKinds.Integration)
            {
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created InfluxDB {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }
    /// <summary>
    /// Create OPC UA sink actors.
    /// </summary>
    private void CreateOpcUaSinkActors()
    {
        // OPC UA children are created only for enabled Integration sinks. Each one is always
        // subscribed to the event stream and never added to the alert map.
        _log.Info($"Creating OPC UA sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create OPC UA sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        // This check counts every enabled sink, but the loop below takes only Integration sinks, so
        // enabled Alert-kind OPC UA sinks pass the check and create no actor and no log line.
        if (!_config.OpcUaSinks.Any(x => x.Enabled))
        {
            _log.Info($"No OPC UA sink definitions found in configuration. Will not create sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.OpcUaSinks.Where(x => x.Enabled && x.SinkKind == SinkKinds.Integration))
        {
            // The props get the tenant id but no instance id.
            var actorProps = OpcUaSinkActor.CreateProps(Context.System, _tenantId, sinkConfig);
            var sinkActor = Context.ActorOf(actorProps, $"sink_opcua_{sinkConfig.Uid}");
            Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            _log.Info($"Created OPC UA {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }
    /// <summary>
    /// Create DCAS Panel sink actors.
    /// </summary>
    private void CreateDcasPanelSinkActors()
    {
        // Like OPC UA, only enabled Integration sinks get children here, and each must also pass
        // IsValidConfig.
        _log.Info($"Creating DCAS Panel sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create DCAS Panel  sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        // This check counts every enabled sink, but the loop takes only Integration sinks, so enabled
        // Alert-kind panel sinks are skipped without a log line.
        if (!_config.DcasPanelSinks.Any(x => x.Enabled))
        {
            _log.Info($"No DCAS Panel sink definitions found in configuration. Will not create sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.DcasPanelSinks.Where(x => x.Enabled && x.SinkKind == SinkKinds.Integration))
        {
            // An invalid entry gets an info log and no actor, and the loop continues, so one bad
            // panel definition does not stop the valid ones from being created.
            if (!sinkConfig.IsValidConfig())
            {
                _log.Info($"Sink configuration is not valid (Ip or Port). Will not create actor for DCAS Panel {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
                continue;
            }
            else
            {
                var actorProps = DcasPanelSinkActor.CreateProps(Context.System, _tenantId, sinkConfig);
                var sinkActor = Context.ActorOf(actorProps, $"sink_dcaspanel_{sinkConfig.Uid}");
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
                _log.Info($"Created DCAS Panel {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
            }
        }
    }

    /// <summary>
    /// Create DCAS Energy sink actors.
    /// </summary>
    private void CreateDcasEnergySinkActors()
    {
        // Every enabled DCAS Energy sink gets a child, but only Integration ones are subscribed. A
        // child of any other kind is created and then reached by neither path in this actor.
        _log.Info($"Creating DCAS Energy sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create DCAS Energy sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.DcasEnergySinks.Any(x => x.Enabled))
        {
            _log.Info($"No DCAS Energy sink definitions found in configuration. Will not create DCAS Energy sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.DcasEnergySinks.Where(x => x.Enabled))
        {
            // The props get the tenant id but no instance id, as with the OPC UA and DCAS Panel
            // creators.
            var actorProps = DcasEnergySinkActor.CreateProps(Context.System, _tenantId, sinkConfig);
            var sinkActor = Context.ActorOf(actorProps, $"sink_dcasenergy_{sinkConfig.Uid}");
            if (sinkConfig.SinkKind == SinkKinds.Integration)
            {
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created DCAS Energy {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }


    /// <summary>
    /// Create Kafka sink actors.
    /// </summary>
    private void CreateKafkaSinkActors()
    {
        // Follows the MQTT flow for Kafka sinks. The alias at the top of the file binds
        // KafkaSinkActor to the Sinks namespace, and children use the sink_kafka_ prefix.
        _log.Info($"Creating Kafka sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create Kafka sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.KafkaSinks.Any(x => x.Enabled))
        {
            _log.Info($"No Kafka sink definitions found in configuration. Will not create Kafka sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.KafkaSinks.Where(x => x.Enabled))
        {
            var actorProps = KafkaSinkActor.CreateProps(Context.System, _tenantId, _instanceId, sinkConfig);
            var sinkActor = Context.ActorOf(actorProps, $"sink_kafka_{sinkConfig.Uid}");
            if (sinkConfig.SinkKind == SinkKinds.Alert)
            {
                _alertSinkActors.Add(sinkConfig.Uid.ToString(), sinkActor);
            }
            else if (sinkConfig.SinkKind == SinkKinds.Integration)
            {
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created Kafka {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }
    /// <summary>
    /// Create TimeStreamDb sink actors.
    /// </summary>
    private void CreateTimeStreamDbSinkActors()
    {
        // Follows the MQTT flow. Log lines name the sink type TimeStream, and children use the
        // sink_timestream_ prefix.
        _log.Info($"Creating TimeStream sink actors. TenantId={_tenantId}");
        if (_config == null)
        {
            _log.Error($"Can not create TimeStream sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        if (!_config.TimeStreamDbSinks.Any(x => x.Enabled))
        {
            _log.Info($"No TimeStream sink definitions found in configuration. Will not create TimeStream sink actors. TenantId={_tenantId}");
            return;
        }
        foreach (var sinkConfig in _config.TimeStreamDbSinks.Where(x => x.Enabled))
        {
            var actorProps = TimeStreamDbSinkActor.CreateProps(Context.System, _tenantId, _instanceId, sinkConfig);
            var sinkActor = Context.ActorOf(actorProps, $"sink_timestream_{sinkConfig.Uid}");
            if (sinkConfig.SinkKind == SinkKinds.Alert)
            {
                _alertSinkActors.Add(sinkConfig.Uid.ToString(), sinkActor);
            }
            else if (sinkConfig.SinkKind == SinkKinds.Integration)
            {
                Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(sinkActor);
            }
            _log.Info($"Created TimeStream {sinkConfig.SinkKind} Sink: {sinkConfig.Name}. TenantId={_tenantId}");
        }
    }

    #region Database

    /// <summary>
    /// Triggers database configuration upload for all publisher actors that can handle the synchronization
    /// </summary>
    private void PublishConfigurationToDb()
    {
        // Called only from the start handler, after every creator has run, so the list already
        // holds every database-style child.
        if (_config == null)
        {
            _log.Error($"Can not publish configuration to database sinks. Configuration is null. TenantId={_tenantId}");
            return;
        }
        // An empty list is expected when no Database, ReThinkDb, MongoDb or EasyThings sink is
        // enabled. That case ends with an info log instead of an error.
        if (!_dbPublisherActors.HasItems())
        {
            _log.Info($"Will not publish configuration to database or easythings sinks. No database or easythings sinks are found in the configuration. TenantId={_tenantId}");
            return;
        }
        foreach (var dbPublisher in _dbPublisherActors)
        {
            var dbPublisherActor = dbPublisher.Item1;
            var dbPublisherActorType = dbPublisher.Item2;
            // Both parts are checked before use. An entry where either part is null is skipped
            // without any log line.
            if (dbPublisherActor != null && dbPublisherActorType != null)
            {
                // Dispatch on the stored class. Database, ReThinkDb and MongoDb children get
                // PublishCollectorConfigToDatabaseMessage, EasyThings children get
                // PublishCollectorConfigToEasyThingsMessage, and any other class only logs a
                // warning.
                if (dbPublisherActorType == typeof(DatabaseSinkActor))
                {
                    _log.Info($"Publish configuration to database sink. Sink actor name: {dbPublisherActor.Path.Name}. TenantId={_tenantId}");
                    // The task returned by Ask is not awaited. The loop therefore sends to each
                    // child in turn without waiting for replies, and this actor never sees their
                    // results.
                    dbPublisherActor.Ask(new PublishCollectorConfigToDatabaseMessage(_config));
                }
                else if (dbPublisherActorType == typeof(EasyThingsSinkActor))
                {
                    _log.Info($"Publish configuration to easythings sink. Sink actor name: {dbPublisherActor.Path.Name}. TenantId={_tenantId}");
                    dbPublisherActor.Ask(new PublishCollectorConfigToEasyThingsMessage(_config));
                }
                else if (dbPublisherActorType == typeof(ReThinkDbSinkActor))
                {
                    _log.Info($"Publish configuration to ReThinkDb sink. Sink actor name: {dbPublisherActor.Path.Name}. TenantId={_tenantId}");
                    dbPublisherActor.Ask(new PublishCollectorConfigToDatabaseMessage(_config));
                }
                else if (dbPublisherActorType == typeof(MongoDbSinkActor))
                {
                    _log.Info($"Publish configuration to MongoDb sink. Sink actor name: {dbPublisherActor.Path.Name}. TenantId={_tenantId}");
                    dbPublisherActor.Ask(new PublishCollectorConfigToDatabaseMessage(_config));
                }
                else
                {
                    // Reached only if a creator adds a class that is not handled above. Such a
                    // child gets no configuration.
                    _log.Warning($"Invalid type of publisher actor. Sink actor name: {dbPublisherActor.Path.Name}. TenantId={_tenantId}");
                }
            }
        }
    }
    #endregion Database

    #endregion Functionality

    #region Actor
    /// <summary>
    /// Builds Props through Akka.DependencyInjection, so the constructor's IServiceProvider
    /// argument is resolved from the container registered with the given actor system.
    /// </summary>
    public static Props CreateProps(ActorSystem sys)
    {
        return DependencyResolver.For(sys).Props<SinksActor>();
    }
    #endregion Actor
}
