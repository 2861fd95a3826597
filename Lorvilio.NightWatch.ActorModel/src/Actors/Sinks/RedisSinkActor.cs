/*
 * Akka.NET actor that sends monitoring data to Redis. As an Integration sink, it publishes
 * collector readings on pub/sub channels and, when chart data is enabled, pushes chart points into
 * capped Redis lists. As an Alert sink, it publishes reading and device alerts addressed to its
 * own sink Uid. All handlers share one ConnectionMultiplexer and its subscriber, which
 * StartMqClient connects lazily at the start of each publish path, so a dropped connection is
 * retried on the next message. On start the actor records its chart definitions in a Redis set,
 * and on stop it closes and disposes the connection.
 */
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.ActorModel.Support;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Charts;
using Lorvilio.NightWatch.Models.Sinks;
using StackExchange.Redis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks;

    public class RedisSinkActor : ReceiveActor
    {
        private readonly Guid _tenantId;
        private readonly Guid _instanceId;
        private readonly RedisSinkConfig _config;
        /// <summary>
        /// Private copies of the caller's definitions, with nulls removed and DisplayName cleared.
        /// The field is null only when the argument was null, and CreateProps never passes null.
        /// </summary>
        private readonly List<ChartReadingDefinition>? _chartReadingDefinitions;
        
        private readonly ILoggingAdapter _log = Context.GetLogger();
        /// <summary>
        /// Shared connection that StartMqClient replaces when it is not connected and CloseMqClient
        /// disposes. It also supplies the database used for chart writes.
        /// </summary>
        private ConnectionMultiplexer? _multiplexer;
        /// <summary>
        /// Pub/sub handle taken from the current multiplexer. It stays null until the first
        /// successful connection, which is why the publish paths check it before use.
        /// </summary>
        private ISubscriber? _subscriber;
        /// <summary>
        /// Fixed for each actor instance and reused as the Redis client name on every reconnect.
        /// </summary>
        private readonly string _clientId;

        public RedisSinkActor(Guid tenantId, Guid instanceId, RedisSinkConfig config, List<ChartReadingDefinition>? chartReadingDefinitions)
        {
            _tenantId = tenantId;
            _instanceId = instanceId;
            _config = config;
            // The `with {}` expression makes a shallow copy of each record, so clearing
            // DisplayName below changes only these copies, not the definitions the caller holds.
            // The chart keys serialized in TryToPublishChartDataKeys and the definitions given to
            // TransformChartData therefore carry no DisplayName.
            _chartReadingDefinitions = chartReadingDefinitions?
                .Where(x => x != null)
                .Select(x => x with {})
                .ToList();
            _chartReadingDefinitions?.ForEach(x => x.DisplayName = null);
            
            
            _clientId = $"LorvilioNightWatch_Sink_{Guid.NewGuid()}";
            
            // Data pipeline to device sinkActor
            ReceiveAsync<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEvent);
            
            // Alert pipeline to sinkActor
            ReceiveAsync<DeliverReadingAlertMessageToSink>(HandleDeliverReadingAlertMessageToSink);
            ReceiveAsync<DeliverDeviceAlertMessageToSink>(HandleDeliverDeviceAlertMessageToSink);
        }
        
        protected override void PreStart()
        {
            // The connect-and-write work is async, so it runs through RunTask inside the actor
            // context. Any exception is caught and logged rather than propagating out of PreStart.
            RunTask(async () =>
            {
                try
                {
                    await TryToPublishChartDataKeys();
                }
                catch (Exception ex)
                {
                    _log.Error(ex, $"Can not publish chart data keys to Redis. TenantId={_tenantId}");
                }
            });
        }
        
        private async Task HandleDataReceivedFromCollectorEvent(CollectorDataReceivedEvent message)
        {
            // Reading events are handled only by Integration sinks. Alert sinks receive their work through
            // the alert handlers instead.
            if (_config.SinkKind != SinkKinds.Integration) return;

            // Readings are published before chart points, and both paths await StartMqClient, so
            // the second call normally finds the connection already up.
            await TryToPublishDeviceReadings(message);
            await TryToPublishChartReadings(message);
        }
        
        private async Task TryToPublishDeviceReadings(CollectorDataReceivedEvent message)
        {
            if (_config.SinkKind != SinkKinds.Integration) return;
            // Connects or reconnects first; if that fails, the subscriber may still be null, which
            // the next check handles.
            await StartMqClient();
            
            if (_subscriber == null)
            {
                _log.Error($"Can not publish readings to Redis. Subscriber is null. TenantId={_tenantId}");
                return;
            }
            
            if (message == null || 
                message.Payload == null)
            {
                _log.Debug($"Can not publish readings to Redis. Message or NumericReadingResult is null. TenantId={_tenantId}");
                return;
            }

            // TransformRedis maps the payload onto the configured topics as channel/value pairs;
            // an empty result ends the call with a debug log.
            var redisMessages = message.Payload
                .TransformRedis(_config.Topics);

            if (!redisMessages.HasItems())
            {
                _log.Debug($"Can not publish readings to Redis. NumericReadingResult transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            foreach (var redisMessage in redisMessages)
            {
                // Each publish has its own try/catch, so a failure on one channel is logged and
                // the remaining messages are still sent.
                try
                {
                    var publishResult = await _subscriber.PublishAsync(redisMessage.Channel, redisMessage.Value, CommandFlags.FireAndForget);

                    if (publishResult == 0)
                    {
                        _log.Debug($"Reading published to zero Redis subscribers. TenantId={_tenantId}");
                    }
                }
                catch (Exception ex)
                {
                    _log.Debug(ex, $"Error while publishing readings to Redis. TenantId={_tenantId}");
                }
            }
        }
        
        private async Task TryToPublishChartReadings(CollectorDataReceivedEvent message)
        {
            // Chart data is written only when PublishChartData is enabled on an Integration sink.
            if (_config.SinkKind != SinkKinds.Integration || !_config.PublishChartData) return;
            
            if ( _config.MaxChartDataPointCount <= 0)
            {
                _log.Error($"Can not publish chart data to Redis. MaxChartDataPointCount should be a positive integer value greater than 0. Value is :{_config.MaxChartDataPointCount}. TenantId={_tenantId}");
            }
            
            await StartMqClient();

            if (message == null || 
                message.Payload == null)
            {
                _log.Debug($"Can not publish chart data to Redis. Message or NumericReadingResult is null. TenantId={_tenantId}");
                return;
            }
            
            // With no database number configured, -1 is passed, which StackExchange.Redis treats
            // as the connection's default database.
            var dbNo = _config.RedisDatabaseNo.HasValue ? _config.RedisDatabaseNo.Value : -1;
            // Uses whatever multiplexer is current; if no connection has ever succeeded, this is
            // null and the method stops below.
            var db = _multiplexer?.GetDatabase(dbNo);

            if (db == null)
            {
                _log.Error($"Can not publish chart data to Redis. Get database returned null for dbNo: {_config.RedisDatabaseNo}. TenantId={_tenantId}");
                return;
            }
            
            // Builds key/values pairs from the payload, the trimmed definition copies and the
            // tenant id.
            var payloads = message
                .Payload
                .TransformChartData(_chartReadingDefinitions, _tenantId);

            if (!payloads.HasItems())
            {
                _log.Debug($"Can not publish chart data to Redis. NumericReadingResult transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            foreach (var payload in payloads)
            {
                try
                {
                    // LPUSH adds the new values at the head of the list and returns the resulting
                    // length. The trim that follows keeps indices 0 through MaxChartDataPointCount
                    // - 1, so with a maximum of 100 and 105 items after the push, the 5 oldest
                    // points at the tail are dropped.
                    var lPushResult = await db.ListLeftPushAsync(payload.Key, payload.Values);
                    if (lPushResult == 0)
                    {
                        _log.Debug($"Chart data was not published to Redis. LPUSH returned 0. TenantId={_tenantId}");
                    }
                    
                    // Trim after push to keep the count fixed
                    db.ListTrim(payload.Key, 0, _config.MaxChartDataPointCount - 1);
                }
                catch (Exception ex)
                {
                    _log.Debug(ex, $"Error while publishing chart data to Redis. TenantId={_tenantId}");
                }
            }
        }

        private async Task TryToPublishChartDataKeys()
        {
            // Same gate as chart writes: only Integration sinks with PublishChartData record their
            // chart keys.
            if (_config.SinkKind != SinkKinds.Integration || !_config.PublishChartData) return;

            if (!_chartReadingDefinitions.HasItems())
            {
                _log.Debug($"Will not publish chart data keys to Redis. No chart reading definitions. TenantId={_tenantId}");
                return;
            }
            
            await StartMqClient();
            
            var dbNo = _config.RedisDatabaseNo.HasValue ? _config.RedisDatabaseNo.Value : -1;
            var db = _multiplexer?.GetDatabase(dbNo);

            if (db == null)
            {
                _log.Error($"Can not publish chart data keys to Redis. Get database returned null for dbNo: {_config.RedisDatabaseNo}. TenantId={_tenantId}");
                return;
            }

            // One set per tenant holds each chart definition this sink writes, serialized as JSON.
            var key = new RedisKey($"nightwatch:{_tenantId}:chartdata:keys");
            var values = _chartReadingDefinitions.Select(x => new RedisValue(x.SerializeAsJson())).ToArray();
            // SADD ignores members already present, so a restart that produces identical JSON
            // strings adds no duplicates. Definitions that no longer appear are not removed from
            // the set.
            await db.SetAddAsync(key, values);
        }
        
        /// <summary>
        /// Handles reading alerts routed to a specific sink. The checks run in order: sink kind, at
        /// least one topic with an alert publish type other than None, a usable subscriber, a
        /// non-null message with alerts, and a matching sink Uid.
        /// </summary>
        private async Task HandleDeliverReadingAlertMessageToSink(DeliverReadingAlertMessageToSink message)
        {
            // Only publish if this is an alert sink.
            if (_config.SinkKind != SinkKinds.Alert) return;

            // Only publish if this sink has redis publish configure
            if (!_config.Topics.Any(x => x.AlertPublishType is not null and not AlertPublishTypes.None)) return;
            
            await StartMqClient();
            if (_subscriber == null) return;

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

            // The target sink arrives as a string; it is parsed and compared with this sink's
            // configured Uid, so alerts meant for another sink are dropped.
            Guid.TryParse(message.SinkUid, out Guid messageSinkUid);

            if (_config.Uid != messageSinkUid)
            {
                _log.Debug($"{GetType().Name} - {messageSinkUid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }
            
            // Alert status results are converted first, then mapped to Redis channel/value pairs
            // using the tenant, instance and topic settings.
            var redisMessages = message
                .Alerts
                .FromAlertStatusResults()
                .TransformRedis(_tenantId, _instanceId, _config.Topics);
                
            if (!redisMessages.HasItems())
            {
                _log.Debug($"Can not publish alert to Redis. Alert transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            foreach (var redisMessage in redisMessages)
            {
                // Each alert message is published in its own try/catch, so one failing channel
                // does not stop the others.
                try
                {
                    var publishResult = await _subscriber.PublishAsync(redisMessage.Channel, redisMessage.Value, CommandFlags.FireAndForget);

                    if (publishResult == 0)
                    {
                        _log.Debug($"Alert published to zero Redis subscribers. TenantId={_tenantId}");
                    }
                }
                catch (Exception ex)
                {
                    _log.Debug(ex, $"Error while publishing alerts to Redis. TenantId={_tenantId}");
                }
            }
        }

        /// <summary>
        /// Same flow as the reading-alert handler, but gated on topics that set a
        /// DeviceAlertPublishType other than None.
        /// </summary>
        private async Task HandleDeliverDeviceAlertMessageToSink(DeliverDeviceAlertMessageToSink message)
        {
            // Only publish if this is an alert sink.
            if (_config.SinkKind != SinkKinds.Alert) return;

            // Only publish if this sink has redis publish configure
            if (!_config.Topics.Any(x => x.DeviceAlertPublishType is not null and not DeviceAlertPublishTypes.None)) return;

            await StartMqClient();
            if (_subscriber == null) return;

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

            // Parsed and compared with the configured Uid, as in the reading-alert handler, so
            // device alerts routed to another sink are dropped.
            Guid.TryParse(message.SinkUid, out Guid messageSinkUid);

            if (_config.Uid != messageSinkUid)
            {
                _log.Debug($"{GetType().Name} - {messageSinkUid} message forwarded to wrong actor. TenantId={_tenantId}");
                return;
            }
            
            var redisMessages = message
                .Alerts
                .FromAlertStatusResults()
                .TransformRedis(_tenantId, _instanceId, _config.Topics);
                
            if (!redisMessages.HasItems())
            {
                _log.Debug($"Can not publish alert to Redis. Alert transformation returned empty or null list. TenantId={_tenantId}");
                return;
            }

            foreach (var redisMessage in redisMessages)
            {
                try
                {
                    var publishResult = await _subscriber.PublishAsync(redisMessage.Channel, redisMessage.Value, CommandFlags.FireAndForget);

                    if (publishResult == 0)
                    {
                        _log.Debug($"Alert published to zero Redis subscribers. TenantId={_tenantId}");
                    }
                }
                catch (Exception ex)
                {
                    _log.Debug(ex, $"Error while publishing alerts to Redis. TenantId={_tenantId}");
                }
            }
        }

        /// <summary>
        /// Reuses the multiplexer while IsConnected is true; otherwise it connects a new one.
        /// </summary>
        private async Task StartMqClient()
        {
            if (_multiplexer is { IsConnected: true })
            {
                // No need to start already running client
                return;
            }

            try
            {
                var previousMultiplexer = _multiplexer;
                // AbortOnConnectFail makes ConnectAsync throw when the server cannot be reached.
                // On failure the catch logs the error, and the old multiplexer and subscriber stay
                // in place.
                _multiplexer = await ConnectionMultiplexer.ConnectAsync(_config.Server, options =>
                {
                    options.ClientName = _clientId;
                    options.Password = _config.Password;
                    options.User = _config.Username;
                    options.AbortOnConnectFail = true;
                });
                
                _subscriber = _multiplexer.GetSubscriber();
                // The old multiplexer is disposed only after the new one and its subscriber are
                // assigned.
                previousMultiplexer?.Dispose();
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"Can not connect to Redis. TenantId={_tenantId}. {_config}");
            }
        }

        /// <summary>
        /// When connected, in-flight commands are allowed to finish before closing. The multiplexer
        /// is then disposed and cleared, so a later StartMqClient builds a fresh connection.
        /// </summary>
        private async Task CloseMqClient()
        {
            if (_multiplexer is { IsConnected: true })
            {
                await _multiplexer.CloseAsync(allowCommandsToComplete: true);
            }

            _multiplexer?.Dispose();
            _multiplexer = null;
        }
        
        public override void AroundPostStop()
        {
            // Blocks on the async close because AroundPostStop is synchronous; the connection is
            // closed before the base stop logic runs.
            CloseMqClient().GetAwaiter().GetResult();
            base.AroundPostStop();
        }
        
        /// <summary>
        /// Builds Props through Akka.DependencyInjection, which passes the arguments to the
        /// constructor. A null definition list becomes an empty one, so the actor's copy is an
        /// empty list rather than null.
        /// </summary>
        public static Props CreateProps(ActorSystem sys,
            Guid tenantId,
            Guid instanceId,
            RedisSinkConfig config, List<ChartReadingDefinition>? chartReadingDefinitions)
        {
            if (chartReadingDefinitions == null)
            {
                chartReadingDefinitions = new List<ChartReadingDefinition>();
            }
            
            var di = DependencyResolver.For(sys);
            return di.Props<RedisSinkActor>(tenantId, instanceId, config, chartReadingDefinitions);
        }
    }
