/*
 * An Akka actor that publishes alert delivery messages for one configured channel to an Azure
 * Event Grid topic. The constructor builds a publisher client from the channel's topic endpoint
 * and access key, then registers async handlers for reading alerts and device alerts. Each handler
 * drops null messages, messages without alerts and messages addressed to a different channel uid.
 * It then passes the message to a send method, which turns every alert surrogate into one
 * EventGridEvent and publishes the whole list in a single call. Send failures are logged and not
 * rethrown. PostStop clears the client and disposes the scope created at construction.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Azure.Messaging.EventGrid;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Channels;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Charts;

namespace Lorvilio.NightWatch.ActorModel.Actors.Channels
{
    public class EventGridChannelActor : ReceiveActor
    {
        private readonly ILoggingAdapter _log = Context.GetLogger();
        private readonly Guid _tenantId;
        /// <summary>
        /// Created from the injected provider in the constructor and disposed in PostStop; nothing
        /// else in this class resolves services from it.
        /// </summary>
        private readonly IServiceScope _scope;
        private readonly DataCollectorConfig _config;
        private readonly EventGridChannel _channel;
        /// <summary>
        /// Used as the data version for both reading and device events.
        /// </summary>
        private const String _readingAlertMessageDataSchemaVersion = "1.0";

        private EventGridPublisherClient _client;
        public EventGridChannelActor(IServiceProvider sp, DataCollectorConfig config, EventGridChannel channel)
        {
            _scope = sp.CreateScope();
            _channel = channel;
            _config = config;
            _tenantId = config.TenantId;

            // Built once per actor instance; a malformed TopicEndpoint makes the Uri constructor
            // throw, so actor creation fails.
            _client = new EventGridPublisherClient(
                new Uri(_channel.TopicEndpoint),
                new Azure.AzureKeyCredential(_channel.AccessKey)
                );

            // With ReceiveAsync, Akka holds the mailbox until the awaited handler finishes, so
            // sends for this channel run one at a time.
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

            // Rejects messages routed here for another channel so they are not published to this
            // topic.
            if (_channel.Uid != channelUid)
            {
                _log.Debug($"{GetType().Name} - {channelUid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            await SendReadingMessageAsync(message);
        }

        private async Task SendReadingMessageAsync(DeliverReadingAlertMessageToChannel message)
        {
            var opName = nameof(SendReadingMessageAsync);

            if (message == null)
            {
                _log.Debug($"{opName} - Null message received. TenantId={_tenantId}");
                return;
            }

            // Only PostStop sets the client to null.
            if (_client is null)
            {
                _log.Debug($"{opName} - EventGrid Bot Client instance is null. TenantId={_tenantId}");
                return;
            }

            try
            {
                List<ReadingAlertStatusResultSurrogate> alertSurrogates
                    = message.Alerts.FromAlertStatusResults();

                var events = new List<EventGridEvent>();
                foreach (ReadingAlertStatusResultSurrogate alertSurrogate in alertSurrogates)
                {
                    // Unit name is the value of the first UnitCharts entry whose key equals the
                    // alert's unit uid; it stays null when UnitCharts is null or has no match.
                    String? unitName = message?.UnitCharts?
                        .Where(x => x.Key == alertSurrogate.UnitUid)?
                        .Select(x => x.Value)?
                        .FirstOrDefault();

                    // The lookup key pairs the unit uid with the reading definition name, so two
                    // alerts on the same unit but different readings get different data points.
                    var dataKey = new ChartDataKey(alertSurrogate.UnitUid,
                        alertSurrogate.AlertReadingDefinitionName);

                    NwAggregateDataPoint? firstDataPoint = null;
                    // firstDataPoint remains null when AggregateDataPoints is null or lacks the
                    // key.
                    message?.AggregateDataPoints?.TryGetValue(dataKey, out firstDataPoint);

                    // The subject is the alert uid and the event type is fixed. For example, three
                    // alerts give three events with the same type and three different subjects.
                    var evt = new EventGridEvent(alertSurrogate.AlertUid.ToString(),
                        "DeliverReadingAlertMessageToChannel",
                        _readingAlertMessageDataSchemaVersion,
                        new { Alert = alertSurrogate, UnitName = unitName, FirstDataPoint = firstDataPoint });
                    events.Add(evt);
                }

                // The whole batch goes out in one call; if building or sending throws, no events
                // from this message are published.
                await _client.SendEventsAsync(events);
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"{opName} failed - can not send EventGrid message TenantId={_tenantId}");
            }
        }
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
            if (_channel.Uid != channelUid)
            {
                _log.Debug($"{GetType().Name} - {channelUid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            await SendDeviceMessageAsync(message);
        }
        private async Task SendDeviceMessageAsync(DeliverDeviceAlertMessageToChannel message)
        {
            var opName = nameof(SendDeviceMessageAsync);
            if (message == null)
            {
                _log.Debug($"{nameof(SendReadingMessageAsync)} - Null message received. TenantId={_tenantId}");
                return;
            }
            if (_client is null)
            {
                _log.Debug($"{nameof(SendReadingMessageAsync)} - EventGrid Bot Client instance is null. TenantId={_tenantId}");
                return;
            }

            try
            {
                List<DeviceAlertStatusResultSurrogate> alertSurrogates
                    = message.Alerts.FromAlertStatusResults();

                var events = new List<EventGridEvent>();
                foreach (DeviceAlertStatusResultSurrogate alertSurrogate in alertSurrogates)
                {
                    // Device events keep the same payload shape as reading events, with an empty
                    // unit name and a null data point.
                    var evt = new EventGridEvent(alertSurrogate.AlertUid.ToString(),
                        "DeliverDeviceAlertMessageToChannel",
                        _readingAlertMessageDataSchemaVersion,
                        new { Alert = alertSurrogate, UnitName = String.Empty, FirstDataPoint = (String?)null });
                    events.Add(evt);
                }

                await _client.SendEventsAsync(events);
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"{opName} failed - can not send EventGrid message TenantId={_tenantId}");
            }
        }
        protected override void PostStop()
        {
            _client = null;

            _scope?.Dispose();
        }

        /// <summary>
        /// The dependency resolver supplies the IServiceProvider argument; config and channel fill
        /// the remaining constructor parameters.
        /// </summary>
        public static Props CreateProps(ActorSystem sys, DataCollectorConfig config, EventGridChannel channel)
        {
            return DependencyResolver.For(sys).Props<EventGridChannelActor>(config, channel);
        }

    }
}
