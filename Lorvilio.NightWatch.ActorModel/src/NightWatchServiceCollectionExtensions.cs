using Lorvilio.NightWatch.ActorModel.Config;
using Lorvilio.NightWatch.ActorModel.Services;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Lorvilio.NightWatch.ActorModel
{
    public static class NightWatchServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the settings and the services the actors resolve from the container: the
        /// NightWatch logger (Serilog's global logger), a non-generic ILogger, and the web hook
        /// publisher with its HttpClient.
        /// </summary>
        public static IServiceCollection AddNightWatchServices(this IServiceCollection services, NightWatchAppSettings settings)
        {
            services.AddSingleton(settings);
            if (settings.Provider != null)
                services.AddSingleton(settings.Provider);
            services.AddLogging();
            services.AddSingleton<INightWatchLogger>(new SerilogNightWatchLogger());
            services.AddSingleton<ILogger>(sp => sp.GetRequiredService<ILoggerFactory>().CreateLogger("NightWatch"));
            services.AddHttpClient<WebHookAlertPublisherService>();
            return services;
        }
    }
}
