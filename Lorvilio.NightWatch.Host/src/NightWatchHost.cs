using Akka.Actor;
using Akka.Configuration;
using Akka.DependencyInjection;
using Lorvilio.Mes.ActorModel.Processors;
using Lorvilio.Mes.Core;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.ActorModel;
using Lorvilio.NightWatch.ActorModel.Actors.MesIntegration;
using Lorvilio.NightWatch.ActorModel.Config;
using Lorvilio.NightWatch.Commons.Configuration;
using Lorvilio.NightWatch.Commons.Configuration.Services;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Logging;
using Serilog;

namespace Lorvilio.NightWatch.Host;

/// <summary>
/// The program's start: settings, container, actor system and the system coordinator.
/// </summary>
public static class NightWatchHost
{
    /// <summary>
    /// Reads nightwatchsettings(.Env).json, messettings(.Env).json and akka.conf from the settings folder (then
    /// environment variables and the command line, e.g. NightWatch__Simulation=false), registers every service
    /// the actors resolve and starts the actor system with the system coordinator, which loads the collector
    /// configuration at once. "--config PATH" names the provider's configuration (file path or http(s) URL of
    /// the stand-in's /config, whose MD5 is then at /config/md5). Relative file paths are taken from the
    /// settings folder.
    /// </summary>
    public static ActorSystem Build(string settingsFolder, string[] args = null)
    {
        var configuration = new ConfigurationBuilder()
            .SetBasePath(settingsFolder)
            .AddJsonFile(NightWatchAppSettings.FileName, true)
            .AddJsonFile(NightWatchAppSettings.EnvFileName, true)
            .AddJsonFile(MesConfig.FileName, true)
            .AddJsonFile(MesConfig.EnvFileName, true)
            .AddEnvironmentVariables()
            .AddCommandLine(args ?? [])
            .Build();

        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Information()
            .Enrich.With<GlobalLogContextEnricher>()
            .WriteTo.Console()
            .CreateLogger();

        var settings = configuration.GetSection(NightWatchAppSettings.SectionName).Get<NightWatchAppSettings>() ?? new NightWatchAppSettings();
        var mesConfig = configuration.GetSection(MesConfig.SectionName).Get<MesConfig>() ?? new MesConfig();
        SetProvider(settings, configuration["config"], settingsFolder);

        var services = new ServiceCollection();
        services.AddNightWatchServices(settings);
        services.AddLogging(b => b.AddSerilog());
        services.AddSingleton<INwConfigLoader<DataCollectorConfig>, NwConfigLoader<DataCollectorConfig>>();
        services.AddSingleton<ReadingPayloadCache>();
        // Remote: the MES (its stores and processors) runs in the process at MesRemoteActorPath.
        if (mesConfig.DeploymentType is not (MesDeploymentTypes.None or MesDeploymentTypes.Remote))
        {
            services.ConfigureCoreMes<NightWatchSystemCoordinator>(mesConfig);
            services.ConfigureReadingProcessors();
        }
        // Always there: the loaders' props take it, and Akka DI can not pass a null argument.
        services.TryAddSingleton(mesConfig);
        var sp = services.BuildServiceProvider();

        var akkaConf = Path.Combine(settingsFolder, "akka.conf");
        var hocon = File.Exists(akkaConf) ? ConfigurationFactory.ParseString(File.ReadAllText(akkaConf)) : Config.Empty;
        // A fixed remoting port from the settings ("Akka": { "Port": 8091 }): a MES that collectors in other
        // processes reach at MesRemoteActorPath.
        if (int.TryParse(configuration["Akka:Port"], out var port))
            hocon = ConfigurationFactory.ParseString($"akka.remote.dot-netty.tcp.port = {port}").WithFallback(hocon);
        var sys = ActorSystem.Create("NightWatch", BootstrapSetup.Create().WithConfig(hocon).And(DependencyResolverSetup.Create(sp)));
        sys.RegisterOnTermination(sp.Dispose);
        sys.ActorOf(NightWatchSystemCoordinator.CreateProps(sys), "nightwatch_coordinator");
        return sys;
    }

    private static void SetProvider(NightWatchAppSettings settings, string config, string settingsFolder)
    {
        if (!string.IsNullOrWhiteSpace(config))
        {
            // a file named from the current directory, else from the settings folder (below)
            if (File.Exists(config))
                config = Path.GetFullPath(config);
            settings.Provider ??= new NwConfigProvider();
            settings.Provider.ConfigurationPath = config;
            settings.Provider.CheckPath = Uri.TryCreate(config, UriKind.Absolute, out var uri) && uri.Scheme.StartsWith("http")
                ? config.TrimEnd('/') + "/md5"
                : config;
        }

        if (settings.Provider == null)
            return;
        settings.Provider.ConfigurationPath = FromFolder(settings.Provider.ConfigurationPath, settingsFolder);
        settings.Provider.CheckPath = FromFolder(settings.Provider.CheckPath, settingsFolder);
    }

    private static string FromFolder(string path, string folder)
        => string.IsNullOrWhiteSpace(path) || Uri.TryCreate(path, UriKind.Absolute, out _) ? path : Path.Combine(folder, path);
}
