/*
 * Turns collector readings or alert statuses into InfluxDB points and writes them through one
 * InfluxDbService owned by the actor. The constructor builds the client options and the service
 * from the sink config, then registers one handler for each message type. Each handler first
 * checks SinkKind: an Integration sink writes only readings and an Alert sink writes only alerts,
 * and the other message is dropped without logging. Handlers catch and log write exceptions rather
 * than rethrowing them, so a failed write does not restart or stop the actor. Props are built
 * through the Akka dependency resolver, which passes the constructor arguments.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Akka.Actor;
using Akka.DependencyInjection;
using Akka.Event;
using InfluxDB.Client;
using InfluxDB.Client.Api.Domain;
using InfluxDB.Client.Writes;
using Lorvilio.NightWatch.ActorModel.Commons.Events;
using Lorvilio.NightWatch.ActorModel.Commons.Messages;
using Lorvilio.NightWatch.Influx;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.ActorModel.Actors.Sinks
{
    public class InfluxSinkActor : ReceiveActor
    {
        private readonly InfluxSinkConfig _config;
        private readonly ActorSystem _system;
        private readonly Guid _tenantId;
        private readonly DataCollectorConfig _collectorConfig;
        private readonly ILoggingAdapter _log = Context.GetLogger();
        private readonly InfluxDBClientOptions _clientOptions;
        private readonly InfluxDbService _dbPublishService;
        public InfluxSinkActor(Guid tenantId, DataCollectorConfig collectorConfig, InfluxSinkConfig config)
        {
            _config = config;
            _system = Context.System;
            _tenantId = tenantId;
            _collectorConfig = collectorConfig;

            // Options and service are built once per actor instance and reused for every write, so
            // config changes need a new actor.
            _clientOptions = config.ToInfluxDbClientOptions();
            _dbPublishService = new InfluxDbService(_clientOptions);


            // Both handlers accept any message of their type; the sink kind decides inside the
            // handler whether it is written.
            Receive<CollectorDataReceivedEvent>(HandleDataReceivedFromCollectorEvent);
            Receive<DeliverReadingAlertMessageToSink>(HandleDeliverAlertMessageToSink);

        }

        private void HandleDataReceivedFromCollectorEvent(CollectorDataReceivedEvent? message)
        {
            // Reading events sent to a non-Integration sink return here silently, with no debug
            // log.
            if (_config.SinkKind != SinkKinds.Integration)
                return;

            if (message == null || message.Payload == null)
            {
                _log.Debug($"Can not write readings to InfluxDB. Message or NumericReadingResult is null. TenantId={_tenantId}");
                return;
            }
            try
            {
                // A false result means no point was built, for example when every value was Guid
                // or DateTime typed, and it is logged as an error.
                if (!WriteValues(message.Payload))
                {
                    _log.Error($"Some readings were not written to InfluxDB. TenantId={_tenantId}. {_config}");
                }
            }
            catch (System.Exception ex)
            {
                _log.Error(ex, $"Error while writing readings to InfluxDB. TenantId={_tenantId}. {_config}");
            }


        }

        private bool WriteValues(DataReadingResult? payload)
        {
            if (payload is null)
            {
                return false;
            }

            // Flattens readings into (reading, value) pairs so each value becomes its own point; a
            // reading with three values of which one is a Guid yields two points.
            var readingValues = payload
                .Readings
                .SelectMany(r => r.Values, (r, v) => new { r, v })
                .Where(a => a.v.ClrType != typeof(Guid))
                .Where(a => a.v.ClrType != typeof(DateTime))
                .Select(a => new { a.r, a.v })
                .ToList();

            var points = new List<PointData>();
            foreach (var readingValue in readingValues)
            {
                var reading = readingValue.r;

                var value = readingValue.v;
                // Tags are switched by TagConfig, and when TagConfig is null the defaults apply:
                // device, unit, reading, measurement unit, correlation id, version, tenant and
                // signal type are on, while the time zone offset and the external ids and group
                // codes are off. The index tag is added unconditionally.
                var g = InfluxDB.Client.Writes.PointData
                    .Measurement(_config.Measurement)
                    .TagIf(() => payload.TimeZoneOffset.HasValue && (_config.TagConfig?.DeviceTimeZoneOffset ?? false), "device_tz_offset", payload.TimeZoneOffset?.ToString())
                    .TagIf(() => _config.TagConfig?.DeviceName ?? true, "device", payload.DeviceName)
                    .TagIf(() => _config.TagConfig?.DeviceExternalId ?? false, "device_externalid", reading.DeviceExternalId)
                    .TagIf(() => _config.TagConfig?.DeviceExternalGroupCode ?? false, "device_external_groupcode", reading.DeviceExternalGroupCode)
                    .TagIf(() => _config.TagConfig?.UnitName ?? true, "unit", reading.UnitName)
                    .TagIf(() => _config.TagConfig?.UnitExternalId ?? false, "unit_externalid", reading.UnitExternalId)
                    .TagIf(() => _config.TagConfig?.UnitExternalGroupCode ?? false, "unit_external_groupcode", reading.UnitExternalGroupCode)
                    .TagIf(() => _config.TagConfig?.ReadingName ?? true, "reading", reading.ReadingDefinitionDispayText)
                    .TagIf(() => _config.TagConfig?.ReadingExternalId ?? false, "reading_externalid", reading.ReadingDefinitionExternalId)
                    .TagIf(() => _config.TagConfig?.ReadingExternalGroupCode ?? false, "reading_external_groupcode", reading.ReadingDefExternalGroupCode)
                    .TagIf(() => _config.TagConfig?.MeasurementUnitName ?? true, "measurementunit", reading.MeasurementUnit)
                    .TagIf(() => _config.TagConfig?.CorrelationId ?? true, "correlationid", value.CorrelationId?.ToString())
                    .TagIf(() => _config.TagConfig?.Version ?? true, "version", payload.Version)
                    .TagIf(() => _config.TagConfig?.TenantUid ?? true, "tenantuid", _tenantId.ToString())
                    .TagIf(() => reading.ReadingDefExtraProps.SignalTypeEnum != NwSignalTypes.None && (_config.TagConfig?.SignalType ?? true), "mes_signaltype", reading.ReadingDefExtraProps.SignalTypeEnum.ToString())
                    .TagIf(() => _config.TagConfig?.ExternalSignalType ?? false, "mes_signaltype_external", reading.ExternalSignalType)
                    .Tag("index", value.Index?.ToString())
                    .FieldIf(() => reading.ServerUtcTimestamp.HasValue && (_config.FieldConfig?.ServerUtcTimestamp ?? true), "server_utc_ts", reading.ServerUtcTimestamp?.ToUnixTimeMilliseconds())
                    .FieldIf(() => reading.SourceUtcTimestamp.HasValue && (_config.FieldConfig?.SourceUtcTimestamp ?? true), "source_utc_ts", reading.SourceUtcTimestamp?.ToUnixTimeMilliseconds())
                    .Field("value", value.Value)
                    .Timestamp(reading.ReceivedOnUtc.ToUnixTimeMilliseconds(), WritePrecision.Ms);

                points.Add(g);

            }
            // All points from one event go out in a single WritePoints call to the configured
            // bucket and org.
            if (points.Count > 0)
            {
                _dbPublishService.Write(writeApi =>
                {
                    writeApi.WritePoints(points.ToArray(), _config.Bucket, _config.Org);
                });

                return true;
            }
            else
            {
                return false;
            }

        }

        private void HandleDeliverAlertMessageToSink(DeliverReadingAlertMessageToSink? message)
        {
            // Alert messages sent to a non-Alert sink return here silently, with no debug log.
            if (_config.SinkKind != SinkKinds.Alert)
                return;

            // A null message and an empty alert list are treated alike: logged at debug level and
            // skipped.
            if (message is null || (message.Alerts?.Count ?? 0) == 0)
            {
                _log.Debug($"Can not write alerts to InfluxDB. Message or NumericReadingResult is null. TenantId={_tenantId}");
                return;
            }
            try
            {
                // A false result here can only come from the conversion producing no alerts, since
                // the empty case was already filtered above.
                if (!WriteAlerts(message.Alerts))
                {
                    _log.Error($"Some alerts were not written to InfluxDB. TenantId={_tenantId}. {_config}");
                }
            }
            catch (System.Exception ex)
            {
                _log.Error(ex, $"Error while writing alerts to InfluxDB. TenantId={_tenantId}. {_config}");
            }
        }

        private bool WriteAlerts(List<ReadingAlertStatusResult>? alerts)
        {
            // This count check is what makes the null-forgiving operator on the next line hold.
            if ((alerts?.Count ?? 0) == 0)
                return false;

            var s = alerts!.FromAlertStatusResults();
            var points = new List<PointData>();
            foreach (var alert in s)
            {
                // Each alert point is stamped with the current time from NwTimeService, not with a
                // time carried by the alert. The isalertend tag holds the bool's text, "True" or
                // "False".
                var p = InfluxDB.Client.Writes.PointData.Measurement(_config.Measurement)
                .Tag("tenantuid", alert.TenantId.ToString())
                .Tag("deviceuid", alert.DeviceUid.ToString())
                .Tag("unit", alert.ParentName)
                .Tag("reading", alert.AlertReadingDefinitionName)
                .Tag("alert", alert.AlertName)
                .Tag("alertuid", alert.AlertUid.ToString())
                .Tag("isalertend", alert.IsAlertEndedNotification.ToString())

                .Field("value", alert.LastValue)
                .Timestamp(NwTimeService.UtcNow.ToUnixTimeMilliseconds(), WritePrecision.Ms);

                points.Add(p);
            }

            if (points.Count > 0)
            {
                // As with readings, the whole batch is written in one call, and any exception from
                // it reaches the catch in the handler.
                _dbPublishService.Write(writeApi =>
                {
                    writeApi.WritePoints(points.ToArray(), _config.Bucket, _config.Org);
                });

                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Uses the dependency resolver registered for the given system, so the actor can be
        /// created with the tenant id and both configs as its constructor arguments.
        /// </summary>
        public static Props CreateProps(ActorSystem sys, Guid tenantId, DataCollectorConfig collectorConfig, InfluxSinkConfig config)
        {
            return DependencyResolver.For(sys).Props<InfluxSinkActor>(tenantId, collectorConfig, config);
        }
    }

}
