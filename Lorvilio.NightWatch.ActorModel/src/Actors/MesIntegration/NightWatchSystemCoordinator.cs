using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Lorvilio.Mes.ActorModel.Actors;
using Lorvilio.Mes.ActorModel.Actors.Consumers;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.NightWatch.ActorModel.Actors.MesIntegration
{
    /// <summary>
    /// The system coordinator of the program: the base rebuilds sinks, channels, alerts and the collector on
    /// each configuration; this recreates the MES coordinator (it takes one configuration per lifetime) when
    /// MES runs in this process. With MES off (None) or Remote (readings go to the remote MES through
    /// DataCollectorActor) there is none. With the MQ consumer enabled the MES takes its readings and
    /// work orders from the broker: the consumer actor of ConsumerType stands in for the coordinator.
    /// </summary>
    public sealed class NightWatchSystemCoordinator : SystemCoordinatorBase
    {
        public NightWatchSystemCoordinator(IServiceProvider sp) : base(sp)
        {
        }

        protected override async Task CreateMesCoordinatorActor(ConfigLoadedEvent message)
        {
            await TryToStopMesCoordinatorActor();
            if (_mesConfig == null || _mesConfig.DeploymentType is MesDeploymentTypes.None or MesDeploymentTypes.Remote)
            {
                return;
            }

            if (_mesConfig.Consumer?.Enabled == true)
            {
                _mesCoordinatorActor = CreateMqConsumerActor();
                return;
            }

            // Akka DI can not pass a null argument, so without a collector the overload without one is used.
            var props = _dataCollectorActor == null
                ? MesCoordinatorActor.CreateProps(Context.System, _mesConfig)
                : MesCoordinatorActor.CreateProps(Context.System, _dataCollectorActor, _mesConfig);
            _mesCoordinatorActor = Context.ActorOf(props, "mes_coordinator");
            Context.System.EventStream.Subscribe<CollectorDataReceivedEvent>(_mesCoordinatorActor);
            // The loader published the configuration before this actor existed, so it is handed over here.
            _mesCoordinatorActor.Tell(message);
            _log.Info("MES coordinator actor created");
        }

        private IActorRef CreateMqConsumerActor()
        {
            var props = _mesConfig.Consumer.ConsumerType switch
            {
                MqBrokerTypes.RabbitMQ => MesRabbitConsumerActor.CreateProps(Context.System, _mesConfig),
                MqBrokerTypes.Mqtt => MesMqttConsumerActor.CreateProps(Context.System, _mesConfig),
                MqBrokerTypes.Redis => MesRedisConsumerActor.CreateProps(Context.System, _mesConfig),
                _ => null
            };
            if (props == null)
            {
                _log.Error($"Core MES consumer type is not supported {_mesConfig.Consumer.ConsumerType}");
                return null;
            }

            _log.Info($"MES {_mesConfig.Consumer.ConsumerType} consumer actor created");
            return Context.ActorOf(props, "mes_consumer");
        }

        public static Props CreateProps(ActorSystem sys)
        {
            return DependencyResolver.For(sys).Props<NightWatchSystemCoordinator>();
        }
    }
}
