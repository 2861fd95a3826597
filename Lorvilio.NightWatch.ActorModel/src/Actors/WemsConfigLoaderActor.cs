/*
 * Fetches the data collector configuration from the WEMS API on behalf of a coordinator actor. The
 * constructor builds the authenticator and the configuration API client. It registers the load and
 * reload handlers only when the MES and NightWatch identifiers match the WEMS settings, so with
 * mismatched ids both messages go unhandled. A load authenticates, fetches the published version,
 * checks its ids against local settings, and hands it to LoadConfiguration. A reload asks the API
 * whether anything differs from the currently held version and loads whatever comes back. The
 * access token is cached between calls and replaced when it is missing or expired.
 */
using System;
using System.Threading.Tasks;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.Config;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.Wems.ApiClient;

namespace Lorvilio.NightWatch.ActorModel.Actors
{
    public partial class WemsConfigLoaderActor : ReceiveActor
    {
        private readonly IServiceScope _scope;
        private IActorRef _coordinator;
        private readonly WemsConfigLoaderSettings _wemsSettings;
        private readonly MesConfig _mesConfig;
        private readonly NightWatchAppSettings _nwSettings;
        /// <summary>
        /// While true, reload requests are ignored. HandleLoadConfig clears it in its finally
        /// block.
        /// </summary>
        private bool _skipReloadConfig;
        /// <summary>
        /// Appears in the load failure log message.
        /// </summary>
        private Guid _tenantId;
        private readonly ILoggingAdapter _log = Context.GetLogger();
        /// <summary>
        /// The previous bookmark is disposed before a new one is pushed, so this actor keeps at
        /// most one TenantId entry in the global log context.
        /// </summary>
        private IDisposable _logCtxBookmark;

        private WemsApiAuthenticator _wemsAuth;
        private WemsDataCollectorConfigApi _api;
        private WemsAccessToken _accessToken;
        private DataCollectorConfig _dataCollectorConfig;

        public WemsConfigLoaderActor(
            IServiceProvider sp,
            IActorRef coordinator,
            WemsConfigLoaderSettings wemsSettings,
            MesConfig mesConfig,
            NightWatchAppSettings nwSettings)
        {
            _scope = sp.CreateScope();
            _coordinator = coordinator;
            _wemsSettings = wemsSettings;
            _mesConfig = mesConfig;
            _nwSettings = nwSettings;

            _wemsAuth = new WemsApiAuthenticator(_wemsSettings);
            _api = new WemsDataCollectorConfigApi(_wemsSettings);

            // If either check fails, no handlers are registered, and the coordinator's load
            // request and the scheduler's reloads are never processed.
            if (IsMesConfigValid() && IsNightWatchSettingsValid())
            {
                ReceiveAsync<LoadConfigMessage>(HandleLoadConfig);
                ReceiveAsync<ReloadConfigMessage>(HandleReloadConfig);
            }
        }

        private bool IsMesConfigValid()
        {
            // With MES off (None) the MES ids are not compared at all.
            if (_mesConfig.DeploymentType == MesDeploymentTypes.None)
            {
                return true;
            }
            
            // The ids are compared with !=, so two null values count as equal.
            if (_mesConfig?.InstanceId != _wemsSettings?.ConfigId)
            {
                _log.Error($"WemsConfigurationLoader: Can not load data collector configuration. CoreMes InstanceId={_mesConfig?.InstanceId} is not equal to ConfigId={_wemsSettings?.ConfigId}");
                return false;
            }

            if (_mesConfig?.TenantId != _wemsSettings?.TenantId)
            {
                _log.Error($"WemsConfigurationLoader: Can not load data collector configuration. CoreMes TenantId={_mesConfig?.TenantId} is not equal to ConfigId={_wemsSettings?.TenantId}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Unlike the MES check, this applies in every deployment: the NightWatch InstanceId must
        /// equal the WEMS ConfigId.
        /// </summary>
        private bool IsNightWatchSettingsValid()
        {
            if (_nwSettings?.InstanceId != _wemsSettings?.ConfigId)
            {
                _log.Error($"WemsConfigurationLoader: Can not load data collector configuration. NightWatch InstanceId={_nwSettings?.InstanceId} is not equal to ConfigId={_wemsSettings?.ConfigId}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the cached token unless it is null or Expired. On failure it clears the cache
        /// and returns null, and callers check _accessToken for null instead of using the returned
        /// value.
        /// </summary>
        private async Task<WemsAccessToken> AuthenticateAsync()
        {
            try
            {
                if (_accessToken == null || _accessToken.Expired)
                {
                    _log.Info($"Autheticating Wems API client");
                    _accessToken = await _wemsAuth.AuthenticateAsync();
                    _log.Info($"Autheticated Wems API client");
                }

                return _accessToken;
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Can not autheticate Wems API client");
                _accessToken = null;
            }

            return _accessToken;
        }

        private void PushTenantIdToGlobalLogContext(Guid tenantId)
        {
            _logCtxBookmark?.Dispose();
            _logCtxBookmark = Extensions.PushToGlobalLogContext("TenantId", tenantId);
        }

        private async Task HandleLoadConfig(LoadConfigMessage message)
        {
            // This return and the token check below sit outside the try, so they leave
            // _skipReloadConfig unchanged.
            if (_wemsSettings?.IsValid() != true)
            {
                _log.Error($"WemsConfigurationLoader: Can not load data collector configuration. Wems settings is not valid");
                return;
            }

            await AuthenticateAsync();
            if (_accessToken == null)
            {
                _log.Error($"WemsConfigurationLoader: Access token is null. Will not load configuration");
                return;
            }

            try
            {
                _log.Info($"WemsConfigurationLoader: Loading data collector configuration");
                var loadResult = await _api.GetPublishedVersionAsync(_accessToken.Token, _wemsSettings.TenantId, _wemsSettings.ConfigId);
                if (loadResult == null)
                {
                    _log.Error($"WemsConfigurationLoader: Can not load data collector configuration [001]");
                    return;
                }

                // The published version must match locally: Uid equals ConfigId (002), then
                // InstanceId equals the NightWatch InstanceId (003). When MES is enabled,
                // InstanceId and TenantId must also equal the MES values (004, 005).
                if (loadResult.Uid != _wemsSettings.ConfigId)
                {
                    _log.Error($"WemsConfigurationLoader: Can not load data collector configuration [002]");
                    return;
                }

                if (loadResult.InstanceId != _nwSettings.InstanceId)
                {
                    _log.Error($"WemsConfigurationLoader: Can not load data collector configuration [003]");
                    return;
                }

                if (_mesConfig.DeploymentType != MesDeploymentTypes.None)
                {
                    if (loadResult.InstanceId != _mesConfig.InstanceId || loadResult.InstanceId != _nwSettings.InstanceId)
                    {
                        _log.Error($"WemsConfigurationLoader: Can not load data collector configuration [004]");
                        return;
                    }

                    if (loadResult.TenantId != _mesConfig.TenantId)
                    {
                        _log.Error($"WemsConfigurationLoader: Can not load data collector configuration [005]");
                        return;
                    }
                }

                // Only reached when every id check above has passed.
                LoadConfiguration(loadResult);
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"WemsConfigurationLoader: Can not load data collector configuration [100]. TenantId={_tenantId}");
            }
            finally
            {
                // The flag is cleared on every path inside the try, including the coded early
                // returns and exceptions.
                _skipReloadConfig = false;
            }
        }

        private async Task HandleReloadConfig(ReloadConfigMessage message)
        {
            if (_skipReloadConfig)
            {
                _log.Debug("WemsConfigurationLoader: Skip reload");
                return;
            }

            // This guard sits before authentication, so no API call is made.
            if (_coordinator == null || _wemsSettings?.IsValid() != true)
            {
                _log.Debug($"WemsConfigurationLoader: Coordinator is null or Wems settings are not valid");
                return;
            }

            await AuthenticateAsync();
            if (_accessToken == null)
            {
                _log.Error($"WemsConfigurationLoader: Access token is null. Will not try to reload configuration");
                return;
            }

            try
            {
                // Sends the version currently held, which is null before anything is loaded. A
                // null result means no change, and any non-null result is loaded as the new
                // configuration.
                var result = await _api.CheckVersionAsync(_accessToken.Token, _wemsSettings.TenantId, _wemsSettings.ConfigId, _dataCollectorConfig?.Version);
                if (result != null)
                {
                    LoadConfiguration(result);
                }
                else
                {
                    _log.Info($"WemsConfigurationLoader: No configuration changes");
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"WemsConfigurationLoader: Can not reload data collector configuration [002]");
            }
        }

        /// <summary>
        /// Being async void, the caller cannot await it, so every failure after the guards is
        /// caught and logged here. It runs only for a non-null config with AlertChartsEnabled and a
        /// non-blank remote path.
        /// </summary>
        private async void TellChartGeneratorConfigLoadedEvent(DataCollectorConfig config)
        {
            if (config == null)
            {
                _log.Debug($"WemsConfigurationLoader: Config is null");
                return;
            }

            if (config?.AlertChartsEnabled != true)
            {
                _log.Info($"WemsConfigurationLoader: Alert charts are not enabled. Will skip chart generator configuration");
                return;
            }

            if (string.IsNullOrWhiteSpace(config.ChartGeneratorConfiguratorRemoteActorPath))
            {
                _log.Info($"WemsConfigurationLoader: ChartGeneratorConfiguratorRemoteActorPath is null or empty. Will skip chart generator configuration");
                return;
            }

            try
            {
                _log.Info($"WemsConfigurationLoader: Telling remote chart actor to configure itself");

                // ResolveOne fails if the remote actor cannot be found within 5 seconds, and the
                // catch below logs that failure.
                var remote = await Context.ActorSelection(config.ChartGeneratorConfiguratorRemoteActorPath).ResolveOne(TimeSpan.FromSeconds(5));
                // The remote chart actor receives the same event type that the coordinator
                // handles.
                var message = new ConfigLoadedEvent(config);
                remote.Tell(message);

                _log.Info($"WemsConfigurationLoader: Told remote chart actor to configure itself");
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"WemsConfigurationLoader: Can not send configuration to chart generator remote actor");
            }
        }

        protected override void PostStop()
        {
            // Disposes the scope created in the constructor.
            _scope?.Dispose();
        }

        public static Props CreateProps(ActorSystem sys, IActorRef coordinator, WemsConfigLoaderSettings wemsSettings, MesConfig mesConfig, NightWatchAppSettings nwSettings)
        {
            // The dependency resolver supplies the IServiceProvider constructor argument, and the
            // four explicit arguments fill the remaining parameters.
            var props = DependencyResolver
                .For(sys)
                .Props<WemsConfigLoaderActor>(coordinator, wemsSettings, mesConfig, nwSettings);

            return props;
        }
    }
}
