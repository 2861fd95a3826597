/*
 * Akka actor that delivers alerts to the single web hook channel it was created with.
 * Reading-alert and device-alert messages each go first through a handler that drops null, empty
 * or misrouted messages, then through a send method that checks the channel's target endpoint. The
 * send method converts the alerts to surrogates and posts them one at a time. Reading alerts are
 * wrapped in a payload with an optional chart image and aggregate data point; device alerts are
 * posted as bare surrogates. Each post runs under the policy from Utils.BuildRetryPolicy(3), and a
 * failure that escapes it is logged, not rethrown, so the remaining alerts are still sent.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Flurl.Http;
using Microsoft.Extensions.DependencyInjection;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Flurl;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Channels;
using Lorvilio.NightWatch.Models.Charts;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.EasyMes.Client.Api;

namespace Lorvilio.NightWatch.ActorModel.Actors.Channels;

public class WebHookChannelActor : ReceiveActor
{
    private readonly Guid _tenantId;
    /// <summary>
    /// Created per actor instance in the constructor and disposed in PostStop, so its lifetime
    /// matches the actor's.
    /// </summary>
    private readonly IServiceScope? _scope;
    private readonly DataCollectorConfig _config;
    /// <summary>
    /// The channel this actor serves; messages whose ChannelUid differs from its Uid are dropped.
    /// </summary>
    private readonly WebHookChannel? _channel;
    private readonly ILoggingAdapter _log = Context.GetLogger();

    /// <summary>
    /// Both handlers use ReceiveAsync, so the actor awaits each delivery before taking the next
    /// message from its mailbox.
    /// </summary>
    public WebHookChannelActor(IServiceProvider sp, DataCollectorConfig config, WebHookChannel? channel)
    {
        _scope = sp.CreateScope();
        _channel = channel;
        _config = config;
        _tenantId = config.TenantId;
        ReceiveAsync<DeliverReadingAlertMessageToChannel>(HandleDeliverReadingAlertMessage);
        ReceiveAsync<DeliverDeviceAlertMessageToChannel>(HandleDeliverDeviceAlertMessage);
    }

    private async Task HandleDeliverReadingAlertMessage(DeliverReadingAlertMessageToChannel message)
    {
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

        var channelUid = message.ChannelUid;
        // Routing guard: a message addressed to another channel is logged and ignored rather than
        // posted here.
        if (_channel!.Uid != channelUid)
        {
            _log.Debug($"{GetType().Name} - {channelUid} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }

        await SendReadingAlertMessageAsync(message);
    }

    private async Task SendReadingAlertMessageAsync(DeliverReadingAlertMessageToChannel message)
    {
        if (message == null)
        {
            _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - Null message received. TenantId={_tenantId}");
            return;
        }

        if (_channel == null)
        {
            _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - WebHookChannel instance is null. TenantId={_tenantId}");
            return;
        }

        if (string.IsNullOrWhiteSpace(_channel.TargetEndpoint))
        {
            _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - WebHookChannel TargetEndpoint is null or empty. TenantId={_tenantId}");
            return;
        }

        if (!Uri.TryCreate(_channel.TargetEndpoint, UriKind.Absolute, out Uri? webHookUri) ||
            (webHookUri.Scheme != Uri.UriSchemeHttp && webHookUri.Scheme != Uri.UriSchemeHttps))
        {
            _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - WebHookChannel TargetEndpoint is not a valid uri. TenantId={_tenantId}");
            return;
        }

        // Each surrogate is awaited before the next, so alerts go out sequentially in list order.
        var alertsSurrogateList = message.Alerts.FromAlertStatusResults();
        foreach (var alertSurrogate in alertsSurrogateList)
        {
            // Takes the first chart whose key matches the alert's UnitUid; stays null when
            // UnitCharts is null or has no match.
            string? base64Png = message?.UnitCharts?.Where(x => x.Key == alertSurrogate.UnitUid).Select(x => x.Value).FirstOrDefault();
            ChartDataKey chartDataKey = new(alertSurrogate.UnitUid, alertSurrogate.AlertReadingDefinitionName);
            NwAggregateDataPoint? aggregateDataPoint = null;
            // The lookup key pairs UnitUid with AlertReadingDefinitionName; aggregateDataPoint
            // stays null when the dictionary is null or lacks the key.
            message?.AggregateDataPoints?.TryGetValue(chartDataKey, out aggregateDataPoint);
            await SendWebHookReadingAlertRequest(webHookUri, alertSurrogate, base64Png, aggregateDataPoint);
        }
    }

    private async Task SendWebHookReadingAlertRequest(Uri webHookUri, ReadingAlertStatusResultSurrogate alertStatusResultSurrogate, string? base64Png, NwAggregateDataPoint? aggregateDataPoint)
    {
        try
        {
            // The payload is built once outside the retry lambda, so every attempt posts the same
            // object.
            var payload = new WebHookReadingAlertPayload { Alert = alertStatusResultSurrogate, Base64Png = base64Png, AggregateDataPoint = aggregateDataPoint };
            // Credentials are sent only when both the username and the password are set.
            bool willUseBasicAuth = !string.IsNullOrWhiteSpace(_channel!.BasicAuthUsername) && !string.IsNullOrWhiteSpace(_channel.BasicAuthPassword);
            await Utils.BuildRetryPolicy(3)
                .ExecuteAsync(() =>
                {
                    // Each attempt re-parses TargetEndpoint and writes it back into the captured
                    // webHookUri parameter, which the catch block later logs.
                    Uri.TryCreate(_channel!.TargetEndpoint, UriKind.Absolute, out webHookUri!);
                    // With both credentials set the request carries basic auth; otherwise a plain
                    // FlurlRequest is built. Either way, WithSystemTextJson is applied before
                    // posting.
                    var req = (willUseBasicAuth ? webHookUri!.WithBasicAuth(_channel.BasicAuthUsername!, _channel.BasicAuthPassword!) : new FlurlRequest(webHookUri!)).WithSystemTextJson();
                    return req.PostJsonAsync(payload);
                });
        }
        catch (Exception err)
        {
            // Logs the failure and returns normally, so the caller's loop moves on to the next
            // alert.
            _log.Error(err, "Alerts can not be posted to web hook channel identified by Base Url:" + webHookUri.AbsoluteUri);
        }

    }

    /// <summary>
    /// Applies the same null, empty and channel-match guards as the reading-alert handler before
    /// sending.
    /// </summary>
    private async Task HandleDeliverDeviceAlertMessage(DeliverDeviceAlertMessageToChannel message)
    {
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

        var channelUid = message.ChannelUid;
        if (_channel!.Uid != channelUid)
        {
            _log.Debug($"{GetType().Name} - {channelUid} message forwarded to wrong actor. TenantId={_tenantId}");
            return;
        }

        await SendDeviceAlertMessageAsync(message);
    }
    private async Task SendDeviceAlertMessageAsync(DeliverDeviceAlertMessageToChannel message)
    {
        if (message == null)
        {
            _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - Null message received. TenantId={_tenantId}");
            return;
        }

        if (_channel == null)
        {
            _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - WebHookChannel instance is null. TenantId={_tenantId}");
            return;
        }

        if (string.IsNullOrWhiteSpace(_channel.TargetEndpoint))
        {
            _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - WebHookChannel TargetEndpoint is null or empty. TenantId={_tenantId}");
            return;
        }

        if (!Uri.TryCreate(_channel.TargetEndpoint, UriKind.Absolute, out Uri? webHookUri) ||
            (webHookUri.Scheme != Uri.UriSchemeHttp && webHookUri.Scheme != Uri.UriSchemeHttps))
        {
            _log.Debug($"{nameof(SendReadingAlertMessageAsync)} - WebHookChannel TargetEndpoint is not a valid uri. TenantId={_tenantId}");
            return;
        }

        // Device alerts also go out one at a time, each awaited before the next.
        var alertsSurrogateList = message.Alerts.FromAlertStatusResults();
        foreach (var alertSurrogate in alertsSurrogateList)
        {
            await SendWebHookDeviceAlertRequest(webHookUri, alertSurrogate);
        }
    }
    private async Task SendWebHookDeviceAlertRequest(Uri webHookUri, DeviceAlertStatusResultSurrogate alertStatusResultSurrogate)
    {
        try
        {
            // The same both-fields rule for basic auth applies here as for reading alerts.
            bool willUseBasicAuth = !string.IsNullOrWhiteSpace(_channel!.BasicAuthUsername) && !string.IsNullOrWhiteSpace(_channel.BasicAuthPassword);
            await Utils.BuildRetryPolicy(3)
                .ExecuteAsync(() =>
                {
                    Uri.TryCreate(_channel!.TargetEndpoint, UriKind.Absolute, out webHookUri!);
                    var req = (willUseBasicAuth ? webHookUri!.WithBasicAuth(_channel.BasicAuthUsername!, _channel.BasicAuthPassword!) : new FlurlRequest(webHookUri!)).WithSystemTextJson();
                    // Device alerts post the surrogate itself, with no chart or aggregate wrapper.
                    return req.PostJsonAsync(alertStatusResultSurrogate);
                });
        }
        catch (Exception err)
        {
            _log.Error(err, "Alerts can not be posted to web hook channel identified by Base Url:" + webHookUri.AbsoluteUri);
        }
    }
    protected override void PostStop()
    {
        // Releases the DI scope when the actor stops.
        _scope?.Dispose();
    }

    /// <summary>
    /// Akka.DependencyInjection resolves the IServiceProvider constructor argument, while config
    /// and channel are passed in as explicit arguments.
    /// </summary>
    public static Props CreateProps(ActorSystem sys, DataCollectorConfig config, WebHookChannel channel)
    {
        return DependencyResolver.For(sys).Props<WebHookChannelActor>(config, channel);
    }
}
