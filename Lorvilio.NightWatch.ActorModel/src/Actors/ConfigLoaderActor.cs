/*
 * Loads a data collector configuration through a scoped INwConfigLoader, remembers its hash and
 * announces the result on the actor system's event stream. A LoadConfigMessage fetches the
 * configuration, sets the tenant id in the global log context and publishes the load events. When
 * a coordinator is given, it also tells the coordinator and a remote chart generator actor. A
 * ReloadConfigMessage asks the loader whether the check path reports a change against the stored
 * hash and, if so, sends the actor a LoadConfigMessage. The DI scope made in the constructor lives
 * until PostStop disposes it.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.NightWatch.ActorModel.Commons;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.Config;
using Lorvilio.NightWatch.ActorModel.Config.Events;
using Lorvilio.NightWatch.Commons.Configuration;
using Lorvilio.NightWatch.Commons.Configuration.Services;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace Lorvilio.NightWatch.ActorModel.Actors
{
    public class ConfigLoaderActor : ReceiveActor
    {
        private readonly ILoggingAdapter _log = Logging.GetLogger(Context);
        /// <summary>
        /// Owned by this actor: the loaders and the provider are resolved from it, and PostStop
        /// disposes it.
        /// </summary>
        private readonly IServiceScope _scope;
        /// <summary>
        /// Null before the first load and after a load that returned no wrapper.
        /// </summary>
        private string _md5;
        private readonly NwConfigProvider _configProvider;
        /// <summary>
        /// When null, configurations are still loaded and published, but reload checks never run
        /// and neither the coordinator nor the chart generator is told.
        /// </summary>
        private IActorRef _coordinator;
        private readonly MesConfig _mesConfig;
        private bool _skipReloadConfig;
        private Guid _tenantId;
        /// <summary>
        /// Bookmark for the tenant id in the global log context, kept so the next push can drop the
        /// previous one.
        /// </summary>
        private IDisposable _logCtxBookmark;

        public ConfigLoaderActor(IServiceProvider sp, IActorRef coordinator, MesConfig mesConfig)
        {
            _scope = sp.CreateScope();
            _coordinator = coordinator;
            _mesConfig = mesConfig;
            // GetService returns null when NwConfigProvider is not registered, so the handlers
            // guard against a null provider.
            _configProvider = _scope.ServiceProvider.GetService<NwConfigProvider>();

            ReceiveAsync<LoadConfigMessage>(HandleLoadConfig);
            ReceiveAsync<ReloadConfigMessage>(HandleReloadConfig);
        }

        private void PushTenantIdToGlobalLogContext(Guid tenantId)
        {
            // Disposing the old bookmark first stops pushes from stacking when configuration is
            // loaded more than once.
            _logCtxBookmark?.Dispose();
            _logCtxBookmark = Extensions.PushToGlobalLogContext("TenantId", tenantId);
        }

        private async Task HandleLoadConfig(LoadConfigMessage message)
        {
            var configWrapper = await LoadConfiguration(_configProvider?.ConfigurationPath);
            // The hash is stored before the null check, so a failed load leaves it null and the
            // next periodic check loads again once the provider answers with a hash.
            _md5 = configWrapper?.Md5;
            // Cleared on every load, failed ones included, so reload checks resume after the
            // queued load has run.
            _skipReloadConfig = false;
            
            var configInstance = configWrapper?.Configuration;
            if(configInstance == null)
            {
                return;
            }
            // Runs before the try block, so an exception here is not logged by the catch below.
            configInstance.EnsureDeviceTypes();

            try
            {
                // A configuration with an empty Uid is ignored: nothing is published and the
                // tenant id stays as it was.
                if (configInstance.Uid == Guid.Empty)
                {
                    return;
                }

                _tenantId = configInstance.TenantId;
                PushTenantIdToGlobalLogContext(_tenantId);

                // LoadConfigEvent carries the whole wrapper, hash included, while
                // ConfigLoadedEvent carries only the configuration.
                Context
                    .System
                    .EventStream
                    .Publish(new LoadConfigEvent(configWrapper));

                if (_coordinator != null )
                {
                    var msg = new ConfigLoadedEvent(configInstance);
                    _coordinator.Tell(msg);
                    // The method is async void, so this call does not wait for the remote actor to
                    // resolve; the event-stream publish below can happen first.
                    TellChartGeneratorConfigLoadedEvent(configInstance);

                    Context
                        .System
                        .EventStream
                        .Publish(msg);
                    return;
                }
                
                // Reached only without a coordinator, where ConfigLoadedEvent goes to the event
                // stream alone.
                _log.Info("Mes config WorkOrderActor:ClassName : {0}", _mesConfig.ClassName);
                    
                var msg2 = new ConfigLoadedEvent(configInstance);
                Context
                    .System
                    .EventStream
                    .Publish(msg2);
            }
            catch(Exception e)
            {
                _log.Error(e, "Can not load configuration. Error occurred at initialize [001]");
            }
        }

        private async Task HandleReloadConfig(ReloadConfigMessage message)
        {
            if (_skipReloadConfig)
            {
                return;
            }

            // Without a coordinator or provider the actor loads only when it is sent a
            // LoadConfigMessage.
            if(_coordinator == null || _configProvider == null)
            {
                return;
            }

            try
            {
                var url = _configProvider?.CheckPath;
                var md5 = _md5;
                var reload = await ShouldReloadConfiguration(url, md5);
                if(!reload)
                {
                    return;
                }

                // Checks are skipped until the queued LoadConfigMessage has run (it clears the
                // flag), so one change queues one reload; the reload itself runs through the
                // normal LoadConfigMessage path.
                _skipReloadConfig = true;

                var loadMsg = new LoadConfigMessage();
                Self.Tell(loadMsg);
            }
            catch(Exception e)
            {
                _log.Error(e, "Can not reload data collector configuration [002]");
            }
        }

        private async Task<NwConfigurationWrapper<DataCollectorConfig>> LoadConfiguration(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return null;
            }

            // Resolved from the actor's scope on each call; a missing registration logs at debug
            // level and counts as a failed load.
            var loader = _scope.ServiceProvider.GetService<INwConfigLoader<DataCollectorConfig>>();
            if (loader == null)
            {
                _log.Debug("LoadConfiguration: Can not get INwConfigLoader instance");
                return null;
            }

            return await loader.Load(url);
        }

        private async Task<bool> ShouldReloadConfiguration(string checkUrl, string md5)
        {
            // Without a check path there is nothing to compare, so no reload happens. Without a
            // known hash (the last load failed) any hash the provider answers means a reload.
            if (string.IsNullOrWhiteSpace(checkUrl))
            {
                return false;
            }

            var loader = _scope.ServiceProvider.GetService<INwConfigLoader<DataCollectorConfig>>();
            if (loader == null)
            {
                _log.Debug("ShouldReloadConfiguration: Can not get INwConfigLoader instance");
                return false;
            }

            // The comparison with the stored hash is left to the loader; md5 may be null here.
            return await loader.ShouldReload(checkUrl, md5);
        }

        /// <summary>
        /// Sends its own ConfigLoadedEvent only when alert charts are enabled and a remote actor
        /// path is set. ResolveOne waits up to five seconds, and a failure to resolve is logged by
        /// the catch below.
        /// </summary>
        private async void TellChartGeneratorConfigLoadedEvent(DataCollectorConfig config)
        {
            if(config == null)
            {
                _log.Debug("TellChartGeneratorConfigLoadedEvent: Config is null");
                return;

            }

            if(!(config?.AlertChartsEnabled ?? false))
            {
                _log.Info("Alert charts are not enabled. Will skip chart generator configuration");
                return;
            }

            if(string.IsNullOrWhiteSpace(config?.ChartGeneratorConfiguratorRemoteActorPath))
            {
                _log.Info("ChartGeneratorConfiguratorRemoteActorPath is null or empty. Will skip chart generator configuration");
                return;
            }

            try
            {
                _log.Info("Telling remote chart actor to configure itself");
                var remoteActor = await Context
                    .ActorSelection(config.ChartGeneratorConfiguratorRemoteActorPath)
                    .ResolveOne(TimeSpan.FromSeconds(5));
                
                var msg = new ConfigLoadedEvent(config);
                remoteActor.Tell(msg);
                _log.Info("Told remote chart actor to configure itself");
            }
            catch(Exception e)
            {
                _log.Error(e, "Can not send configuration to chart generator remote actor");
            }
        }

        protected override void PostStop()
        {
            _scope?.Dispose();
        }

        /// <summary>
        /// Building Props through DependencyResolver lets the container supply the
        /// IServiceProvider, while the coordinator and mesConfig are passed as extra constructor
        /// arguments.
        /// </summary>
        public static Props CreateProps(ActorSystem sys, IActorRef coordinator, MesConfig mesConfig)
        {
            return DependencyResolver.For(sys).Props<ConfigLoaderActor>(coordinator, mesConfig);
        }
    }
}
