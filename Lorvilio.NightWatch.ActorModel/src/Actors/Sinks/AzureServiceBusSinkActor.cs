/*
 * Publishes collector readings and alerts for one tenant and instance to Azure Service Bus topics
 * or queues. The constructor builds one client from the sink config and registers three async
 * handlers. Each handler checks the sink kind and turns its payload into pairs of topic-or-queue
 * name and message. It then opens one sender per distinct name through GetSenders, sends each
 * name's messages as one batch, and passes the senders to DisposeSenders. All handlers share the
 * client, which is released only when the actor stops, in AroundPostStop.
 */
using Akka.Actor;
using Akka.Event;
using Azure.Messaging.ServiceBus;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.Support;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks
{
    /// <summary>
    /// One actor serves one sink config and keeps one Service Bus client for its whole life.
    /// Readings are sent only when SinkKind is Integration, and alerts only when it is Alert.
    /// </summary>
    public class AzureServiceBusSinkActor : ReceiveActor
    {
        /// <summary>
        /// Set once in the constructor; supplies SinkKind, Uid, the connection string and the item
        /// configs that every handler reads.
        /// </summary>
        readonly AzureServiceBusSinkConfig _config;
        readonly Guid _tenantId;
        readonly Guid _instanceId;
        readonly ILoggingAdapter _log = Logging.GetLogger(Context);

        /// <summary>
        /// Created in the constructor and reused by every handler; only CloseServiceBusClient
        /// disposes it and sets it to null.
        /// </summary>
        ServiceBusClient _client;

        public AzureServiceBusSinkActor(Guid tenantId, Guid instanceId, AzureServiceBusSinkConfig azureServiceBusConfig)
        {
            _config = azureServiceBusConfig;
            _tenantId = tenantId;
            _instanceId = instanceId;

            // A failure while building the client is logged and rethrown, so construction fails
            // and the handlers below are never registered.
            try
            {
                var clientOptions = new ServiceBusClientOptions
                {
                    TransportType = ServiceBusTransportType.AmqpTcp,
                    Identifier = $"AzureServiceBusSinkActor-ConfigUid:{_config.Uid}"
                };
                _client = new ServiceBusClient(_config.ConnectionString, clientOptions);
            }
            catch (Exception ex)
            {
                _log.Error(ex, "AzureServiceBusSinkActor constructor failed");
                throw;
            }

            // ReceiveAsync makes Akka finish each handler's awaited sends before it takes the next
            // message from the mailbox.
            ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEvent);
            ReceiveAsync<DeliverReadingAlertMessageToSink>(HandleDeliverReadingAlertMessageToSink);
            ReceiveAsync<DeliverDeviceAlertMessageToSink>(HandleDeliverDeviceAlertMessageToSink);
        }

        /// <summary>
        /// Builds one sender per distinct topic or queue name in the list; Distinct keeps Add from
        /// throwing on a repeated key. A null or empty list yields an empty dictionary, never null.
        /// A name whose CreateSender throws is logged and left out, so the dictionary can hold
        /// fewer entries than there are names.
        /// </summary>
        Dictionary<string, ServiceBusSender> GetSenders(List<AzureServiceBusMessageTopicQueue> topicOrQueueList)
        {
            Dictionary<string, ServiceBusSender> senders = new();

            if (topicOrQueueList?.Count > 0)
            {
                foreach (var topicOrQueueName in topicOrQueueList.Select(x => x.TopicOrQueueName).Distinct())
                {
                    try
                    {
                        senders.Add(
                            topicOrQueueName,
                            _client.CreateSender(topicOrQueueName)
                        );
                    }
                    catch (Exception ex)
                    {
                        _log.Error(ex, $"Error while getting Azure Service Bus sender for {topicOrQueueName} topic or name");
                    }
                }
            }

            return senders;
        }

        /// <summary>
        /// Starts disposal of each sender made by GetSenders. A null or empty list does nothing,
        /// and an exception thrown while starting disposal is logged, not rethrown.
        /// </summary>
        void DisposeSenders(List<ServiceBusSender> senders)
        {
            try
            {
                if (senders?.Count > 0)
                {
                    senders.ForEach(x => x.DisposeAsync());
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error while disposing Azure Service Bus senders");
            }
        }

        /// <summary>
        /// Publishes readings only when the sink kind is Integration; any other kind returns
        /// without logging.
        /// </summary>
        async Task HandleDataReceivedFromCollectorEvent(CollectorDataReceivedEvent message)
        {
            if (_config.SinkKind != SinkKinds.Integration)
                return;

            if (message is null || message.Payload is null)
            {
                _log.Debug($"Can not publish readings to AzureServiceBus. Message or NumericReadingResult is null. TenantId={_tenantId}");
                return;
            }

            // Maps the payload through the item configs into name-and-message pairs; the second
            // argument is passed as null here.
            var serviceBusSenderAndMessages = message.Payload.TransformAzureServiceBus(_config.AzureServiceBusItemConfigs, null);

            if (!serviceBusSenderAndMessages.HasItems())
            {
                _log.Debug($"Can not publish readings to AzureServiceBus. NumericReadingResult transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            // Senders are created anew for each message and disposed at the end of the handler,
            // while the client itself is kept.
            var sendersDict = GetSenders(serviceBusSenderAndMessages);

            if (sendersDict?.Count <= 0)
            {
                _log.Warning($"AzureServiceBusSinkActor HandleDataReceivedFromCollectorEvent -> There is no sender");
                return;
            }

            // Example: pairs for q1, q1 and q2 give two names, so q1 gets one batch of two
            // messages and q2 a batch of one.
            foreach (var topicOrQueueName in serviceBusSenderAndMessages.Select(x => x.TopicOrQueueName).Distinct())
            {
                try
                {
                    // A name whose sender could not be created is missing from the dictionary, so
                    // this lookup throws; the catch below logs it and goes on to the next name.
                    var sender = sendersDict[topicOrQueueName];
                    if (sender != null)
                    {
                        var busMessages = serviceBusSenderAndMessages.Where(x => x.TopicOrQueueName.Equals(topicOrQueueName)).Select(x => x.Message).ToList();
                        if (busMessages?.Count > 0)
                        {
                            await sender.SendMessagesAsync(busMessages);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged at Debug level, and the loop still tries every remaining
                    // name.
                    _log.Debug(ex, $"Error while publishing readings to AzureServiceBus. TenantId={_tenantId}");
                    continue;
                }
            }

            // Runs after every name has been tried, whether or not any send failed.
            DisposeSenders(sendersDict.Values.ToList());
        }

        /// <summary>
        /// Handles reading alerts only for Alert sinks.
        /// </summary>
        async Task HandleDeliverReadingAlertMessageToSink(DeliverReadingAlertMessageToSink message)
        {
            if (_config.SinkKind != SinkKinds.Alert)
                return;

            // Returns early unless at least one item config has AlertPublishType set to a value
            // other than None.
            if (!_config.AzureServiceBusItemConfigs.Any(x => x.AlertPublishType.HasValue && x.AlertPublishType != AlertPublishTypes.None))
                return;

            if (message is null)
            {
                _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
                return;
            }
            if (!message.Alerts.HasItems())
            {
                _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
                return;
            }
            // The parse result is ignored, so an unparsable SinkUid leaves sinkUid at its default.
            // The message is then dropped unless that value equals this config's Uid.
            Guid.TryParse(message.SinkUid, out Guid sinkUid);
            if (_config.Uid != sinkUid)
            {
                _log.Debug($"{GetType().Name} - {sinkUid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            // Alerts are converted with FromAlertStatusResults first. Unlike the readings path,
            // the transform also receives the client, tenant and instance.
            var alertsSurrogate = message.Alerts.FromAlertStatusResults();

            var serviceBusSenderAndMessages = alertsSurrogate.TransformAzureServiceBus(_client, _tenantId, _instanceId, _config.AzureServiceBusItemConfigs);

            if (!serviceBusSenderAndMessages.HasItems())
            {
                _log.Debug($"Can not publish alerts to AzureServiceBus. Alerts transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            var sendersDict = GetSenders(serviceBusSenderAndMessages);

            if (sendersDict?.Count <= 0)
            {
                _log.Warning($"AzureServiceBusSinkActor HandleDeliverReadingAlertMessageToSink -> There is no sender");
                return;
            }

            // Same send loop as the readings handler: one batch per distinct name, with failures
            // logged at Debug and skipped.
            foreach (var topicOrQueueName in serviceBusSenderAndMessages.Select(x => x.TopicOrQueueName).Distinct())
            {
                try
                {
                    var sender = sendersDict[topicOrQueueName];
                    if (sender != null)
                    {
                        var busMessages = serviceBusSenderAndMessages.Where(x => x.TopicOrQueueName.Equals(topicOrQueueName)).Select(x => x.Message).ToList();
                        if (busMessages?.Count > 0)
                        {
                            await sender.SendMessagesAsync(busMessages);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Debug(ex, $"Error while publishing alerts to AzureServiceBus. TenantId={_tenantId}");
                    continue;
                }
            }

            // Senders are disposed only on this path; the early returns above happen before any
            // sender exists.
            DisposeSenders(sendersDict.Values.ToList());
        }

        /// <summary>
        /// Follows the reading-alert handler step for step, but is gated on device-alert settings
        /// instead.
        /// </summary>
        async Task HandleDeliverDeviceAlertMessageToSink(DeliverDeviceAlertMessageToSink message)
        {
            if (_config.SinkKind != SinkKinds.Alert)
                return;

            // Returns early unless at least one item config has DeviceAlertPublishType set to a
            // value other than None.
            if (!_config.AzureServiceBusItemConfigs.Any(x => x.DeviceAlertPublishType.HasValue && x.DeviceAlertPublishType != DeviceAlertPublishTypes.None))
                return;

            if (message is null)
            {
                _log.Debug($"{GetType().Name} - Null message received. TenantId={_tenantId}");
                return;
            }
            if (!message.Alerts.HasItems())
            {
                _log.Debug($"{GetType().Name} - Message does not contain any alerts. TenantId={_tenantId}");
                return;
            }
            // As in the reading-alert handler, the message must name this config's Uid or it is
            // dropped.
            Guid.TryParse(message.SinkUid, out Guid sinkUid);
            if (_config.Uid != sinkUid)
            {
                _log.Debug($"{GetType().Name} - {sinkUid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }

            var alertsSurrogate = message.Alerts.FromAlertStatusResults();

            var serviceBusSenderAndMessages = alertsSurrogate.TransformAzureServiceBus(_client, _tenantId, _instanceId, _config.AzureServiceBusItemConfigs);

            if (!serviceBusSenderAndMessages.HasItems())
            {
                _log.Debug($"Can not publish alerts to AzureServiceBus. Alerts transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            var sendersDict = GetSenders(serviceBusSenderAndMessages);

            if (sendersDict?.Count <= 0)
            {
                _log.Warning($"AzureServiceBusSinkActor HandleDeliverDeviceAlertMessageToSink -> There is no sender");
                return;
            }

            // Each distinct name is sent separately, so a failure on one name does not stop
            // delivery to the others.
            foreach (var topicOrQueueName in serviceBusSenderAndMessages.Select(x => x.TopicOrQueueName).Distinct())
            {
                try
                {
                    var sender = sendersDict[topicOrQueueName];
                    if (sender != null)
                    {
                        var busMessages = serviceBusSenderAndMessages.Where(x => x.TopicOrQueueName.Equals(topicOrQueueName)).Select(x => x.Message).ToList();
                        if (busMessages?.Count > 0)
                        {
                            await sender.SendMessagesAsync(busMessages);
                        }
                    }
                }
                catch (Exception ex)
                {
                    _log.Debug(ex, $"Error while publishing alerts to AzureServiceBus. TenantId={_tenantId}");
                    continue;
                }
            }

            // Releases this message's senders; the shared client stays open for the next message.
            DisposeSenders(sendersDict.Values.ToList());
        }

        /// <summary>
        /// Disposes the client only if it exists and is not already closed. The field is cleared in
        /// every case, so a second call does nothing.
        /// </summary>
        async Task CloseServiceBusClient()
        {
            if (_client != null && !_client.IsClosed)
            {
                await _client.DisposeAsync();
            }
            _client = null;
        }

        /// <summary>
        /// The override is synchronous, so it blocks on the async close; the client is released
        /// before the base stop logic runs.
        /// </summary>
        public override void AroundPostStop()
        {
            CloseServiceBusClient().GetAwaiter().GetResult();
            base.AroundPostStop();
        }

        /// <summary>
        /// Builds Props through the Akka.DependencyInjection resolver, passing tenant, instance and
        /// config as the constructor arguments.
        /// </summary>
        public static Props CreateProps(ActorSystem sys, Guid tenantId, Guid instanceId, AzureServiceBusSinkConfig config)
            => Akka.DependencyInjection.DependencyResolver.For(sys).Props<AzureServiceBusSinkActor>(tenantId, instanceId, config);
    }
}
