/*
 * Sends collector readings and alert batches to an HTTP web hook at the configured BaseUrl. It
 * uses a WebHookAlertPublisherService resolved from a DI scope that the actor opens in its
 * constructor and disposes when it stops. Readings are handled only by Integration sinks and are
 * turned into HTTP requests for the configured topics before publishing. Alert messages are
 * handled only by Alert sinks, only when some topic enables the matching publish type, and only
 * when SinkUid matches this sink's Uid. Each unsuccessful publish result is logged on its own
 * line, and exceptions thrown by the publisher are caught and logged.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.NightWatch.ActorModel.Commons;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.ActorModel.Services;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks;

public class WebHookSinkActor : ReceiveActor
{
    private readonly ILoggingAdapter _log = Context.GetLogger();
    /// <summary>
    /// The scope is created per actor instance, so scoped services resolved from it live until
    /// PostStop disposes it.
    /// </summary>
    private readonly IServiceScope _scope;
    private readonly WebHookSinkConfig _config;

    /// <summary>
    /// DependencyResolver injects sp, and config comes from CreateProps.
    /// </summary>
    public WebHookSinkActor(IServiceProvider sp, WebHookSinkConfig config)
    {
        _scope = sp.CreateScope();
        _config = config;
        ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEvent);
        ReceiveAsync<DeliverReadingAlertMessageToSink>(HandleDeliverReadingAlertMessageToSink);
        ReceiveAsync<DeliverDeviceAlertMessageToSink>(HandleDeliverDeviceAlertMessageToSink);
    }

    protected override void PostStop()
    {
        // Disposing the scope releases every scoped service resolved by the handlers during the
        // actor's lifetime.
        _scope?.Dispose();
    }

    #region Message Handlers

    private async Task HandleDataReceivedFromCollectorEvent(CollectorDataReceivedEvent message)
    {
        if (_config.SinkKind != SinkKinds.Integration)
        {
            return;
        }

        if (message is null || message.Payload is null)
        {
            _log.Debug("Can not publish readings to MQTT. Message or NumericReadingResult is null");
            return;
        }

        //Convert numeric reading result to http request data
        var httpRequests = message.Payload
            .TransformWebHook(_config.Topics);

        //if null or empty return
        if (!httpRequests.HasItems())
        {
            // This covers a transformation that yields null or no requests, for example when no
            // topic produces a request for this payload.
            _log.Debug("Can not publish readings to web hook. NumericReadingResult transformation " +
                       "returned empty or null list");
            return;
        }

        // The service is resolved from the scope on each message. GetService returns null when the
        // type is not registered, so that case is logged and the batch is dropped instead of
        // throwing.
        var svc = _scope.ServiceProvider.GetService<WebHookAlertPublisherService>();
        if (svc is null)
        {
            _log.Error("Can not publish readings to web hook! Can not get instance of WebHookAlertPublisherService");
            return;
        }

        try
        {
            var results = await svc.PublishAsync(httpRequests, _config.BaseUrl);
            // errors is null only when PublishAsync returned null, and then there is nothing to
            // log. Otherwise each failed result is logged through its string form.
            var errors = results?.Where(x => !x.IsSuccess);
            if (errors is null)
            {
                return;
            }

            foreach (var error in errors)
            {
                _log.Error($"Device reading data can not be published to web hook. {error}");
            }
        }
        catch (Exception e)
        {
            // The exception is logged with the BaseUrl so the failing endpoint can be identified,
            // and the actor keeps running.
            _log.Error(e, $"Device reading data can not be published to web hook identified by Base Url:{_config.BaseUrl}");
        }
    }

    
    private async Task HandleDeliverReadingAlertMessageToSink(DeliverReadingAlertMessageToSink message)
    {
        if (_config.SinkKind != SinkKinds.Alert)
        {
            return;
        }

        // A sink with topics whose AlertPublishType is all null or None returns here silently,
        // before the message is even checked. One topic with a value other than None is enough to
        // continue.
        if(!_config.Topics.Any(x => x.AlertPublishType.HasValue && x.AlertPublishType != AlertPublishTypes.None))
        {
            return;
        }

        if (message is null)
        {
            _log.Debug($"{GetType().Name} - Null message received");
            return;
        }

        if (!message.Alerts.HasItems())
        {
            _log.Debug($"{GetType().Name} - Message does not contain any alerts");
            return;
        }

        Guid uid;
        // An unparsable SinkUid leaves uid at the default Guid, and the comparison below filters
        // on it.
        Guid.TryParse(message.SinkUid, out uid);

        if (_config.Uid != uid)
        {
            _log.Debug($"{GetType().Name} - {uid} message forwarded to wrong actor!");
            return;
        }

        // Unlike the readings path, the converted alerts go to the publisher without an emptiness
        // check.
        var alerts = message.Alerts.FromAlertStatusResults();

        var svc = _scope.ServiceProvider.GetService<WebHookAlertPublisherService>();
        if (svc is null)
        {
            _log.Error("Can not get instance of WebHookAlertPublisherService");
            return;
        }

        try
        {
            // Every unsuccessful result in the returned collection produces a separate error
            // entry.
            var results = await svc.PublishReadingAsync(_config.Topics, alerts, _config.BaseUrl);
            var errors = results.Where(x => !x.IsSuccess);
            foreach (var error in errors)
            {
                _log.Error($"Alert can not be published to web hook. {error}");
            }
        }
        catch (Exception e)
        {
            _log.Error(e, $"Alerts can not be published to web hook identified by Base Url:{_config.BaseUrl}");
        }
    }

    /// <summary>
    /// Mirrors the reading-alert handler but gates on DeviceAlertPublishType and publishes through
    /// PublishDeviceAsync.
    /// </summary>
    private async Task HandleDeliverDeviceAlertMessageToSink(DeliverDeviceAlertMessageToSink message)
    {
        if (_config.SinkKind != SinkKinds.Alert)
        {
            return;
        }

        // Here a single topic whose DeviceAlertPublishType has a value other than None is enough
        // to continue.
        if (!_config.Topics.Any(x => x.DeviceAlertPublishType.HasValue && x.DeviceAlertPublishType != DeviceAlertPublishTypes.None))
        {
            return;
        }

        if (message is null)
        {
            _log.Debug($"{GetType().Name} - Null message received");
            return;
        }

        if (!message.Alerts.HasItems())
        {
            _log.Debug($"{GetType().Name} - Message does not contain any alerts");
            return;
        }

        Guid uid;
        Guid.TryParse(message.SinkUid, out uid);

        if (_config.Uid != uid)
        {
            _log.Debug($"{GetType().Name} - {uid} message forwarded to wrong actor!");
            return;
        }

        var alerts = message.Alerts.FromAlertStatusResults();

        var svc = _scope.ServiceProvider.GetService<WebHookAlertPublisherService>();
        if (svc is null)
        {
            _log.Error("Can not get instance of WebHookAlertPublisherService");
            return;
        }

        try
        {
            var results = await svc.PublishDeviceAsync(_config.Topics, alerts, _config.BaseUrl);
            var errors = results.Where(x => !x.IsSuccess);
            foreach (var error in errors)
            {
                _log.Error($"Alert can not be published to web hook. {error}");
            }
        }
        catch (Exception e)
        {
            _log.Error(e, $"Alerts can not be published to web hook identified by Base Url:{_config.BaseUrl}");
        }
    }

    #endregion

    /// <summary>
    /// The service provider is injected ahead of config when Akka constructs the actor from these
    /// Props.
    /// </summary>
    public static Props CreateProps(ActorSystem sys, WebHookSinkConfig config) =>
        DependencyResolver
            .For(sys)
            .Props<WebHookSinkActor>(config);
}
