using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Lorvilio.Mes.ActorModel.Actors;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.ActorModel.Commons.Events;

namespace Lorvilio.NightWatch.ActorModel.Actors.MesIntegration
{
    /// <summary>
    /// The system coordinator of the program: the base rebuilds sinks, channels, alerts and the collector on
    /// each configuration; this recreates the MES coordinator (it takes one configuration per lifetime) when
    /// MES runs in this process. With MES off (None) or Remote (readings go to the remote MES through
    /// DataCollectorActor) there is none.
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

        public static Props CreateProps(ActorSystem sys)
        {
            return DependencyResolver.For(sys).Props<NightWatchSystemCoordinator>();
        }
    }
}
