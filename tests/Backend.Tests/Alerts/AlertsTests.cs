/*
 * Drives the alert pipeline end to end inside an Akka actor system: a numeric "temp" reading
 * published on the event stream reaches AlertsActor, whose evaluators turn a crossed threshold
 * into delivery messages that ChannelMessageDeliveryActor and SinksActor send out. Start builds
 * the system with the DI services these actors resolve. Config and TooHot build the device tree
 * and the alert, and Temp wraps a value in a CollectorDataReceivedEvent for the static device and
 * unit. The first test needs processes and services on loopback: a Python SMTP server, an HTTP
 * host recording requests, a remote chart generator and a Redis server on 6379. The other two
 * tests only watch event stream messages.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using Akka.Actor;
using Akka.Actor.Dsl;
using Akka.Configuration;
using Akka.DependencyInjection;
using Akka.Event;
using Backend.Tests.Sinks;
using ChartGenerator;
using HttpStandIn;
using Lorvilio.NightWatch.ActorModel.Actors;
using Lorvilio.NightWatch.ActorModel.Actors.Alerts;
using Lorvilio.NightWatch.ActorModel.Actors.Channels;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.Config;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Channels;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using StackExchange.Redis;
using Xunit;

namespace Backend.Tests.Alerts;

public class AlertsTests
{
    /// <summary>
    /// Shared by Config and Temp so that every published reading names the device and unit the
    /// alerts were configured for; each test still gets a new tenant from Config.
    /// </summary>
    private static readonly Guid DeviceUid = Guid.NewGuid(), UnitUid = Guid.NewGuid();

    /// <summary>The actor system with the DI registrations the alert, channel and sink actors resolve.</summary>
    private static ActorSystem Start(string hocon = "")
    {
        // Actors created from this system resolve their settings and logger from this provider
        // through DependencyResolverSetup; an empty hocon leaves Akka's defaults in place.
        var services = new ServiceCollection();
        services.AddSingleton(new NightWatchAppSettings());
        services.AddSingleton<INightWatchLogger>(NullNightWatchLogger.Instance);
        var setup = BootstrapSetup.Create().WithConfig(ConfigurationFactory.ParseString(hocon))
            .And(DependencyResolverSetup.Create(services.BuildServiceProvider()));
        return ActorSystem.Create("nightwatch", setup);
    }

    /// <summary>
    /// One group, one device (DeviceUid), one unit (UnitUid) and one double reading definition
    /// named "temp", which TooHot and Temp refer to by name.
    /// </summary>
    private static DataCollectorConfig Config() => new()
    {
        TenantId = Guid.NewGuid(),
        InstanceId = Guid.NewGuid(),
        DeviceGroups = new() { new() { Name = "line", Devices = new() { new() { Uid = DeviceUid, Name = "press", UnitGroups = new()
            { new() { Name = "ug", Units = new() { new() { Uid = UnitUid, Name = "oven", ReadingDefinitions = new() { new() { Name = "temp", DataType = NwDataTypes.Double } } } } } } } } } }
    };

    /// <summary>
    /// Fires when temp goes above 80, and TrackDurationInSeconds 0 means it needs no time above it;
    /// NotifyWhenEnds asks for a second notice once the value drops back. Notifications are built
    /// from config.Channels and config.Sinks as they are at the call, so every channel and sink
    /// must be added to the config before this runs. SMTP channels get a mail address as recipient,
    /// all others a numeric id.
    /// </summary>
    private static ReadingAlert TooHot(DataCollectorConfig config) => new()
    {
        Name = "Too hot", ReadingDefinitionName = "temp", Value = 80, TriggerWhen = AlertTriggerTypes.ValueAbove,
        TrackDurationInSeconds = 0, NotifyWhenEnds = true,
        ChannelNotifications = config.Channels.Select(c => new AlertChannelNotification
        {
            ChannelConfigUid = c.Uid, Message = "Check the oven",
            RecipientsList = new() { c is SmtpChannel ? "ops@plant.example" : "12345" }
        }).ToList(),
        SinkNotifications = config.Sinks.Select(s => new AlertSinkNotification { SinkConfigUid = s.Uid }).ToList()
    };

    private static CollectorDataReceivedEvent Temp(DataCollectorConfig config, double value)
    {
        // The value is keyed by the reading's ReadingDefUid, and ReadingDefinitionName "temp" is
        // what ties the reading to the alert's ReadingDefinitionName.
        var reading = new NumericReading(DeviceUid, UnitUid, "oven", Guid.NewGuid(), "C", NwDataTypes.Double, DateTimeOffset.UtcNow) { ReadingDefinitionName = "temp" };
        reading.Values.Add(new NumericReadingValue(reading.ReadingDefUid, value));
        // Tenant and instance are copied from the config so the reading belongs to the collector
        // the alerts were started for.
        return new(new DataReadingResult("1.0.0") { TenantId = config.TenantId, InstanceId = config.InstanceId, DeviceUid = DeviceUid, Readings = new() { reading } });
    }

    /// <summary>Every message of type T published on the event stream.</summary>
    private static ConcurrentQueue<T> Listen<T>(ActorSystem sys)
    {
        // An anonymous DSL actor is the subscriber; it enqueues on its own thread while the test
        // reads, hence the concurrent queue.
        var seen = new ConcurrentQueue<T>();
        sys.EventStream.Subscribe<T>(sys.ActorOf(dsl => dsl.Receive<T>((m, _) => seen.Enqueue(m))));
        return seen;
    }

    /// <summary>Waits until AlertsActor (named "alerts") has created its reading alert evaluators.</summary>
    private static async Task EvaluatorsStarted(ActorSystem sys)
    {
        // Polls up to 50 times, each lookup waiting up to 1 s, with 100 ms between misses. If no
        // evaluator appears it returns anyway, and the following waits time out instead. Waiting
        // here gives the reading published next an evaluator to reach.
        for (var i = 0; i < 50; i++)
            try { await sys.ActorSelection("/user/alerts/alertevaluator_*").ResolveOne(TimeSpan.FromSeconds(1)); return; }
            catch (ActorNotFoundException) { await Task.Delay(100); }
    }

    private static int FreePort()
    {
        // Port 0 makes the OS pick a free loopback port; the listener is stopped right away so the
        // SMTP server or chart generator can bind it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public async Task ReadingAboveThreshold_ReachesEveryChannelWithChartAndTheAlertSink_ThenEndNotice()
    {
        // The HTTP host listens on a random loopback port with a fresh data folder; its Recorder
        // lists the requests it receives, looked up by path through For.
        var http = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Directory.CreateTempSubdirectory().FullName });
        await http.StartAsync();
        var url = http.Urls.First();
        var recorder = http.Services.GetRequiredService<Recorder>();
        var smtpPort = FreePort();
        var mails = new ConcurrentQueue<string>();
        // Python's aiosmtpd module runs the SMTP server; -u keeps its output unbuffered, so the
        // lines it prints for each mail reach the mails queue as they are written.
        using var smtp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{smtpPort}") { RedirectStandardOutput = true });
        smtp!.OutputDataReceived += (_, e) => { if (e.Data != null) mails.Enqueue(e.Data); };
        smtp.BeginOutputReadLine();
        // Waits until the SMTP port accepts a TCP connection, so no mail is sent before the server
        // listens.
        await SinkTestHost.Until(() => { try { using var probe = new TcpClient("127.0.0.1", smtpPort); return true; } catch (SocketException) { return false; } });
        var chartPort = FreePort();
        using var charts = ChartGeneratorStandIn.Start(chartPort);
        // The remote provider with dot-netty TCP on port 0 lets this system reach the chart
        // generator at ChartGeneratorRemoteActorPath.
        using var sys = Start("akka.actor.provider = remote\nakka.remote.dot-netty.tcp { hostname = 127.0.0.1, port = 0 }");
        try
        {
            var config = Config();
            config.AlertChartsEnabled = true;
            config.ChartGeneratorRemoteActorPath = $"akka.tcp://NightWatchCharts@localhost:{chartPort}/user/chartgenerator";
            config.SmtpChannels.Add(new SmtpChannel { Name = "mail", HostName = "127.0.0.1", Port = smtpPort, From = "nightwatch@plant.example" });
            // BotApiBaseUrl points the bot channel at the HTTP host, so its requests show under
            // "/bot"; the Teams, webhook and Event Grid channels post under "/hooks/", which makes
            // three requests in all.
            config.TelegramChannels.Add(new TelegramChannel { Name = "bot", AccessToken = "123456:test-token", BotApiBaseUrl = url });
            config.MSTeamsChannels.Add(new MSTeamsChannel { Name = "teams", IncomingWebhookConnection = $"{url}/hooks/teams" });
            config.WebHookChannels.Add(new WebHookChannel { Name = "hook", TargetEndpoint = $"{url}/hooks/hook/basic/nw/secret", BasicAuthUsername = "nw", BasicAuthPassword = "secret" });
            config.EventGridChannels.Add(new EventGridChannel { Name = "grid", TopicEndpoint = $"{url}/hooks/grid", AccessKey = "grid-key" });
            config.RedisSinks.Add(new RedisSinkConfig { Name = "alerts", SinkKind = SinkKinds.Alert, Server = "127.0.0.1:6379", Topics = new() { new RedisTopic() } });
            var alert = TooHot(config);
            // With a chart attached, the bot channel sends a photo and the webhook body carries
            // the chart as Base64Png; the chart is asked to hold the 10 latest values.
            alert.AttachLatestValuesAsChart = true;
            alert.ChartDataPointCount = 10;
            config.Alerts.Add(alert);

            var redisAlerts = new ConcurrentQueue<string>();
            using var redis = await ConnectionMultiplexer.ConnectAsync("127.0.0.1:6379");
            // Pattern subscription on every channel under this tenant's prefix, where the test
            // expects the alert sink to publish.
            await redis.GetSubscriber().SubscribeAsync(RedisChannel.Pattern($"nw:{config.TenantId}:*"), (_, v) => redisAlerts.Enqueue(v));

            // Sinks and channels are started and subscribed to their delivery messages before
            // AlertsActor starts, so no delivery published by an evaluator is missed. The name
            // "alerts" is the path EvaluatorsStarted looks under.
            var sinks = sys.ActorOf(SinksActor.CreateProps(sys));
            sinks.Tell(new StartSinksMessages(config));
            sys.EventStream.Subscribe<DeliverReadingAlertMessageToSink>(sinks);
            var channels = sys.ActorOf(ChannelMessageDeliveryActor.CreateProps(sys));
            channels.Tell(new CreateChannelsMessage(config));
            sys.EventStream.Subscribe<DeliverReadingAlertMessageToChannel>(channels);
            sys.ActorOf(AlertsActor.CreateProps(sys), "alerts").Tell(new StartAlertEvaluationMessage(config));
            await EvaluatorsStarted(sys);

            // 95 is above the threshold of 80, so the alert fires at once.
            sys.EventStream.Publish(Temp(config, 95));
            // The wait ends once the mail subject, at least one bot request, the three hook
            // requests and a Redis message have all arrived.
            await SinkTestHost.Until(() => mails.Any(l => l.Contains("Subject: Alert: Too hot")) && recorder.For("/bot").Count > 0
                && recorder.For("/hooks/").Count >= 3 && !redisAlerts.IsEmpty);
            Assert.Contains("/sendPhoto", recorder.For("/bot")[0].Path);   // the chart goes as a photo
            var hook = recorder.For("/hooks/hook").Single();
            // The chart image in the webhook body must be the blank PNG the chart generator
            // answers with.
            Assert.Equal(ChartGeneratorStandIn.BlankPngBase64, JsonDocument.Parse(hook.Body).RootElement.GetProperty("Base64Png").GetString());
            // The webhook channel's basic credentials must reach the request as this fixed header
            // value.
            Assert.Equal("Basic bnc6c2VjcmV0", hook.Headers["Authorization"]);
            Assert.Contains("Too hot", recorder.For("/hooks/teams").Single().Body);
            // The Event Grid channel sends its AccessKey in the aeg-sas-key header.
            Assert.Equal("grid-key", recorder.For("/hooks/grid").Single().Headers["aeg-sas-key"]);
            Assert.Contains("Too hot", redisAlerts.First());

            // 70 is back under 80, so with NotifyWhenEnds the webhook gets a second request
            // flagged as the end notice.
            sys.EventStream.Publish(Temp(config, 70));
            await SinkTestHost.Until(() => recorder.For("/hooks/hook").Count == 2);
            Assert.Contains("\"IsAlertEndedNotification\":true", recorder.For("/hooks/hook")[1].Body);
        }
        finally
        {
            // The SMTP process and the HTTP host are stopped even when an assertion fails; the
            // chart generator and the actor system are disposed by their using declarations.
            smtp.Kill();
            await http.StopAsync();
        }
    }

    [Fact]
    public async Task Throttling_LetsOnlyTheMaximumNumberOfNotificationsThroughInAPeriod()
    {
        // No ChannelMessageDeliveryActor is created here, so delivery messages are only counted on
        // the event stream and nothing is sent to the webhook address.
        using var sys = Start();
        var config = Config();
        config.WebHookChannels.Add(new WebHookChannel { Name = "hook", TargetEndpoint = "http://127.0.0.1:9/hooks/hook" });
        var alert = TooHot(config);
        // At most 2 notifications in any 60 s period.
        alert.ThrottlePeriodInSeconds = 60;
        alert.ThrottlePeriodMaxNotificationCount = 2;
        config.Alerts.Add(alert);
        var delivered = Listen<DeliverReadingAlertMessageToChannel>(sys);
        sys.ActorOf(AlertsActor.CreateProps(sys), "alerts").Tell(new StartAlertEvaluationMessage(config));
        await EvaluatorsStarted(sys);

        // All four readings are above 80, yet the throttle must let only two deliveries through.
        foreach (var value in new[] { 90, 91, 92, 93 })
            sys.EventStream.Publish(Temp(config, value));
        // After two have arrived, one more second gives a third message time to show up before the
        // count is checked.
        await SinkTestHost.Until(() => delivered.Count >= 2);
        await Task.Delay(1000);
        Assert.Equal(2, delivered.Count);
    }

    [Fact]
    public async Task SilentDevice_RaisesNoDataDeviceAlert_WhileADeviceSendingDataDoesNot()
    {
        using var sys = Start();
        var config = Config();
        // A second device with no units, used only to send data; the original device (DeviceUid)
        // sends nothing.
        var busy = new Device { Uid = Guid.NewGuid(), Name = "busy" };
        config.DeviceGroups[0].Devices.Add(busy);
        config.WebHookChannels.Add(new WebHookChannel { Name = "hook", TargetEndpoint = "http://127.0.0.1:9/hooks/hook" });
        // Both devices get a no-data alert that is evaluated every second and fires after 1 s
        // without data, notifying the webhook channel.
        foreach (var device in config.DeviceGroups[0].Devices)
        {
            device.NoDataAlert.Enabled = true;
            device.NoDataAlert.EvalIntervalInSeconds = 1;
            device.NoDataAlert.TrackDurationInSeconds = 1;
            device.NoDataAlert.ChannelNotifications.Add(new AlertChannelNotification { ChannelConfigUid = config.WebHookChannels[0].Uid, RecipientsList = new() { "ops" } });
        }
        var delivered = Listen<DeliverDeviceAlertMessageToChannel>(sys);
        // The actor is unnamed here and EvaluatorsStarted is not used; the loop below does the
        // waiting instead.
        sys.ActorOf(AlertsActor.CreateProps(sys)).Tell(new StartAlertEvaluationMessage(config));

        // Up to 15 rounds of 200 ms, about 3 s in all. The busy device keeps sending empty data
        // results while the other sends none, until the first device alert delivery appears.
        for (var i = 0; i < 15 && delivered.IsEmpty; i++)
        {
            sys.EventStream.Publish(new CollectorDataMessage(new DataReadingResult { TenantId = config.TenantId, DeviceUid = busy.Uid, Readings = new() }));
            await Task.Delay(200);
        }
        // Exactly one alert must be delivered: for the silent device, with the NoValue trigger and
        // not as an end notice. The busy device must raise none.
        var alert = Assert.Single(delivered.SelectMany(m => m.Alerts));
        Assert.Equal((DeviceUid, AlertTriggerTypes.NoValue, false), (alert.DeviceUid, alert.Alert.TriggerWhen, alert.IsAlertEndedNotification));
    }
}
