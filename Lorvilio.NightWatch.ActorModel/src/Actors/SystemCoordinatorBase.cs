/*
 * Builds and rebuilds a set of child actors each time a data collector configuration is loaded.
 * The constructor opens a DI scope, reads the app and MES settings, and starts a configuration
 * loader child: the WEMS loader when enabled, otherwise the REST provider loader. That loader gets
 * one immediate load request and a repeating reload timer. Each ConfigLoadedEvent stops the
 * running collector, recreates the sinks, delivery and alerts actors, creates a new collector,
 * lets the subclass create the MES coordinator, and then starts collection. Cycle updates arriving
 * on the event stream are filtered and forwarded to the MES coordinator.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.ActorModel.Actors.Alerts;
using Lorvilio.NightWatch.ActorModel.Actors.Channels;
using Lorvilio.NightWatch.ActorModel.Actors.MesIntegration;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.Config;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Messages;

namespace Lorvilio.NightWatch.ActorModel.Actors
{
    public abstract class SystemCoordinatorBase : ReceiveActor
    {
        protected readonly IServiceScope _scope;
        /// <summary>
        /// Captured in the constructor and used in PreStart to subscribe this actor to the event
        /// stream.
        /// </summary>
        private readonly IActorRef _self;
        protected readonly NightWatchAppSettings _settings;
        protected readonly MesConfig _mesConfig;
        protected readonly IUntypedActorContext _context;
        protected IActorRef _configLoaderActor;
        protected IActorRef _dataCollectorActor;
        protected IActorRef _sinksActor;
        protected IActorRef _alertsActor;
        protected IActorRef _messageDeliveryActor;
        protected IActorRef _mesCoordinatorActor;
        protected readonly ILoggingAdapter _log = Context.GetLogger();

        public SystemCoordinatorBase(IServiceProvider sp)
        {
            _scope = sp.CreateScope();
            _self = Self;
            _settings = _scope.ServiceProvider.GetService<NightWatchAppSettings>();
            _mesConfig = _scope.ServiceProvider.GetService<MesConfig>();
            _context = Context;

            // ReceiveAsync suspends the mailbox while the handler awaits, so a second
            // ConfigLoadedEvent waits until the teardown and recreation of the first has finished.
            ReceiveAsync<ConfigLoadedEvent>(HandleConfigLoadedEvent);
            Receive<CycleUpdateMessage>(HandleCycleUpdateMessage);
            // Called from the constructor, so the first configuration request goes out as soon as
            // the coordinator is built.
            CreateConfigLoaderActor();
        }

        private async Task HandleConfigLoadedEvent(ConfigLoadedEvent message)
        {
            // The collector is stopped before the null check, so a null configuration leaves no
            // collector running while the sinks, delivery and alerts actors from the previous load
            // stay alive.
            await TryToStopDataCollector();

            if (message?.Config == null)
            {
                _log.Error($"Can not start data collection. Received collector configuration is null");
                return;
            }

            // The downstream actors are created and sent their start messages before the collector
            // exists and before it is told to start.
            await CreateSinksActor(message.Config);
            await CreateMessageDeliveryActor(message.Config);
            await CreateAlertsActor(message.Config);

            // This is null when the configuration type is UNKNOWN, so the Tell below uses a
            // null-conditional call.
            _dataCollectorActor = CreateDataCollectorActor(message.Config);
            
            await CreateMesCoordinatorActor(message);
            
            var start = new StartDataCollectionMessage(message.Config, message.Config?.DataCollectIntervalInSeconds);
            _dataCollectorActor?.Tell(start);
        }

        private void HandleCycleUpdateMessage(CycleUpdateMessage message)
        {
            // Cycle updates that arrive before a subclass has created the MES coordinator are
            // dropped without logging.
            if (_mesCoordinatorActor == null)
            {
                return;
            }

            // Entries with a null Order are removed. A null message or null WorkOrders gives a
            // null list, and null > 0 is false, so that case takes the skip branch. Example: 3
            // work orders, one of them with a null Order, forwards a list of 2.
            var orders = message?.WorkOrders
                ?.Where(x => x.Order != null)
                ?.ToList();

            if (orders?.Count > 0)
            {
                _log.Info("External work orders will be published to event stream");
                // Only the filtered list is forwarded, not the CycleUpdateMessage, and Forward
                // keeps the original sender.
                _mesCoordinatorActor.Forward(orders);
            }
            else
            {
                _log.Debug("Skip external work order message. No items with valid Order");
            }
        }
        
        /// <summary>
        /// The subclass receives the whole event and is responsible for assigning
        /// _mesCoordinatorActor.
        /// </summary>
        protected abstract Task CreateMesCoordinatorActor(ConfigLoadedEvent message);

        /// <summary>
        /// Returns null only for UNKNOWN; every other type gets the same DataCollectorActor props.
        /// The fixed child name "data_collector" must be free, which is why the previous collector
        /// is stopped and awaited first.
        /// </summary>
        protected virtual IActorRef CreateDataCollectorActor(DataCollectorConfig config)
        {
            Props props = null;
             
            if (config.Type == DataCollectorTypes.UNKNOWN)
            {
                _log.Error($"Can not start data collection. Configuration type '{config.Type}' is not supported");
                return null;
            }

            {
                props = DataCollectorActor.CreateProps(Context.System);
            }


            return Context.ActorOf(props, "data_collector");
        }

        private void CreateConfigLoaderActor()
        {
            var loaderCheckInterval = TimeSpan.FromHours(4);
            
            // WEMS takes precedence when enabled; the REST provider settings are only consulted
            // otherwise.
            if (_settings?.Wems?.Enabled == true)
            {
                var wemsProps = WemsConfigLoaderActor.CreateProps(Context.System, Self, _settings.Wems, _mesConfig, _settings);
                _configLoaderActor = Context.ActorOf(wemsProps, "wems_configuration_loader");
                loaderCheckInterval = TimeSpan.FromSeconds(_settings.Wems.CheckIntervalInSeconds);
                _log.Info("WEMS config loader actor created. Check interval is {checkIntervalInSeconds} seconds", _settings.Wems.CheckIntervalInSeconds);
            }
            else
            {
                if (_settings?.Provider == null)
                {
                    _log.Error("Data Collector REST configuration provider instance is null or empty");
                    // Returning here means no loader and no timer, so no ConfigLoadedEvent ever
                    // arrives and nothing downstream is started.
                    return;
                }

                var sharepointProps = ConfigLoaderActor.CreateProps(Context.System, Self, _mesConfig);
                _configLoaderActor = Context.ActorOf(sharepointProps, "configuration_loader");
                
                loaderCheckInterval = TimeSpan.FromSeconds(_settings.Provider.CheckIntervalInSeconds);
            }

            var reloadMsg = new ReloadConfigMessage();
            // The first reload fires one interval after startup and then every interval. With
            // CheckIntervalInSeconds = 60, reloads are sent at 60 s, 120 s, and so on; the
            // immediate LoadConfigMessage below covers startup.
            Context.System.Scheduler.ScheduleTellRepeatedly(loaderCheckInterval, loaderCheckInterval, _configLoaderActor, reloadMsg, ActorRefs.NoSender);
            
            var loadMsg = new LoadConfigMessage();
            _configLoaderActor.Tell(loadMsg);
        }

        private async Task TryToStopDataCollector()
        {
            if (_dataCollectorActor == null)
            {
                return;
            }

            _log.Info($"Will shut down data collector actor");
            // GracefulStop waits up to 5 seconds for the child to terminate, which frees its name
            // before a replacement is created.
            await _dataCollectorActor.GracefulStop(TimeSpan.FromSeconds(5));
            _dataCollectorActor = null;
            _log.Info($"Data collector actor was shut down");
        }

        protected async Task TryToStopSinksActor()
        {
            if (_sinksActor == null)
            {
                return;
            }

            _log.Info($"Will shut down sinks actor");
            await _sinksActor.GracefulStop(TimeSpan.FromSeconds(5));
            _sinksActor = null;
            _log.Info($"Sinks actor was shut down");
        }

        protected async Task CreateSinksActor(DataCollectorConfig config)
        {
            _log.Info($"Will create sinks actor");
            // The previous sinks actor must be gone before ActorOf reuses the name
            // "sinks_coordinator".
            await TryToStopSinksActor();
            var props = SinksActor.CreateProps(Context.System);
            _sinksActor = Context.ActorOf(props, "sinks_coordinator");
            var message = new StartSinksMessages(config);
            _sinksActor.Tell(message);
            // The sinks actor receives the alert messages addressed to sinks that are published on
            // the event stream. Each new instance is subscribed again because it is a new actor
            // reference.
            Context.System.EventStream.Subscribe<DeliverReadingAlertMessageToSink>(_sinksActor);
            Context.System.EventStream.Subscribe<DeliverDeviceAlertMessageToSink>(_sinksActor);
            _log.Info($"Sinks actor created");
        }

        protected async Task TryToStopAlertsActor()
        {
            if (_alertsActor == null)
            {
                return;
            }

            _log.Info($"Will shut down alerts actor");
            await _alertsActor.GracefulStop(TimeSpan.FromSeconds(5));
            _alertsActor = null;
            _log.Info($"Alerts actor was shut down");
        }

        protected async Task CreateAlertsActor(DataCollectorConfig config)
        {
            _log.Info($"Will create alerts actor");
            // Unlike sinks and delivery, the alerts actor is not subscribed to the event stream
            // here; it only receives the start message.
            await TryToStopAlertsActor();
            var props = AlertsActor.CreateProps(Context.System);
            _alertsActor = Context.ActorOf(props, "alerts_coordinator");
            var message = new StartAlertEvaluationMessage(config);
            _alertsActor.Tell(message);
            _log.Info($"Alerts actor created");
        }

        protected async Task TryToStopMessageDeliveryCoordinator()
        {
            if (_messageDeliveryActor == null)
            {
                return;
            }

            _log.Info($"Will shut down message delivery actor");
            await _messageDeliveryActor.GracefulStop(TimeSpan.FromSeconds(5));
            _messageDeliveryActor = null;
            _log.Info($"Message delivery actor was shut down");
        }

        protected async Task CreateMessageDeliveryActor(DataCollectorConfig config)
        {
            _log.Info($"Will create message delivery actor");

            await TryToStopMessageDeliveryCoordinator();

            var props = ChannelMessageDeliveryActor.CreateProps(Context.System);
            _messageDeliveryActor = Context.ActorOf(props, "channel_delivery_coordinator");
            var createMessage = new CreateChannelsMessage(config);
            _messageDeliveryActor.Tell(createMessage);
            // The delivery actor receives the alert messages addressed to channels, mirroring the
            // sink subscriptions.
            Context.System.EventStream.Subscribe<DeliverReadingAlertMessageToChannel>(_messageDeliveryActor);
            Context.System.EventStream.Subscribe<DeliverDeviceAlertMessageToChannel>(_messageDeliveryActor);

            _log.Info($"Message delivery actor created");
        }

        /// <summary>
        /// Uses the same stop-then-null pattern as the other children; subclasses can call it
        /// before creating a new MES coordinator.
        /// </summary>
        protected async Task TryToStopMesCoordinatorActor()
        {
            if (_mesCoordinatorActor == null)
            {
                return;
            }

            _log.Info($"Will shut down MES coordinator actor");
            await _mesCoordinatorActor.GracefulStop(TimeSpan.FromSeconds(5));
            _mesCoordinatorActor = null;
            _log.Info($"MES coordinator actor was shut down");
        }

        protected override void PostStop()
        {
            // The scope opened in the constructor lives for the coordinator's whole lifetime.
            _scope?.Dispose();
        }

        protected override void PreStart()
        {
            // Without this subscription, CycleUpdateMessage publishers never reach
            // HandleCycleUpdateMessage.
            Context.System.EventStream.Subscribe<CycleUpdateMessage>(_self);
        }
    }
}
