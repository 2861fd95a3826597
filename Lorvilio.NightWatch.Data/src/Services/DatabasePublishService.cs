/*
 * Writes data-collector output into a relational database through Entity Framework Core. It stores
 * device, unit and reading-definition configuration, measured values split by type into numeric,
 * Guid, DateTime and string tables, and work orders. Each public method opens its own
 * NwDataDbContext from the sink config's database type and connection string, stages inserts,
 * updates and deletes on it, and commits them with one SaveChangesAsync, so each call is one unit
 * of work but separate calls are not atomic with each other. Only PublishDevicesAsync calls
 * EnsureCreatedAsync, so on a new database it must run before the value and work order publishers.
 * Configuration and work orders are upserted by their natural keys. Values are appended, except
 * that Guid, DateTime and string values can be set to keep only the latest row per reading and
 * index.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Data.Entities;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.WorkOrder;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.Data.Services
{
    /// <summary>
    /// Holds no per-call state: the three readonly fields are set once in the constructor, and
    /// every method builds and disposes its own context, so one instance can serve repeated publish
    /// calls.
    /// </summary>
    public class DatabasePublishService
    {
        /// <summary>
        /// Supplies the database type, the connection string and the discard and latest-only flags
        /// that the value publishers read.
        /// </summary>
        private readonly DatabaseSinkConfig _sinkConfig;
        /// <summary>
        /// Built from the configured database type and used for the Id of every entity this class
        /// inserts.
        /// </summary>
        private readonly GuidGenerator _guidGen;
        private readonly INightWatchLogger _log;

        public DatabasePublishService(DatabaseSinkConfig sinkConfig, INightWatchLogger? logger = default)
        {
            _sinkConfig = sinkConfig;
            _guidGen = GuidGenerator.CreateGenerator(sinkConfig.DbType);
            // Without a logger, a null-object logger is used so log calls need no null checks;
            // ForContext tags entries with this object's runtime type.
            _log = (logger ?? NullNightWatchLogger.Instance).ForContext(GetType());
        }


        /// <summary>
        /// Upserts the configured devices, their units and each group's declared reading
        /// definitions, then saves once. It returns true only when SaveChangesAsync reports at
        /// least one written row, so republishing a config with no differences can return false
        /// even though nothing failed.
        /// </summary>
        public async Task<bool> PublishDevicesAsync(DataCollectorConfig config)
        {
            await using var db = new NwDataDbContext(_sinkConfig.DbType, _sinkConfig.ConnectionString);
            // The config push is the sink's first step after it starts. This creates the database
            // and its tables when the database is missing or has no tables yet.
            await db.Database.EnsureCreatedAsync();

            foreach (var deviceGroup in config.DeviceGroups)
            {
                foreach (var device in deviceGroup.Devices)
                {
                    // Devices are matched on UID and tenant with a null InstanceId, and new
                    // devices are stored with a null InstanceId, so a device row is shared by all
                    // instances of a tenant.
                    var entity = await db.Devices.Where(x => x.DeviceUid == device.Uid && x.TenantId == config.TenantId && x.InstanceId == null).FirstOrDefaultAsync();
                    if (entity == null)
                    {
                        entity = new NwDeviceEntity()
                        {
                            Id = _guidGen.Create(),
                            DeviceUid = device.Uid,
                            DisplayName = device.DisplayName,
                            ExternalId = device.ExternalId,
                            ExternalGroupCode = device.ExternalGroupCode,
                            TenantId = config.TenantId,
                            InstanceId = null
                        };
                        // Staged rows are written only by the single SaveChangesAsync at the end
                        // of the method.
                        db.Devices.Add(entity);
                    }
                    // These three fields are overwritten on every publish, for new and existing
                    // devices alike, so the config decides their stored values.
                    entity.DisplayName = device.DisplayName;
                    entity.ExternalId = device.ExternalId;
                    entity.ExternalGroupCode = device.ExternalGroupCode;

                    foreach (var unit in device.UnitGroups.SelectMany(g => g.Units))
                    {
                        // Units are keyed by tenant, instance and unit UID only; the device UID is
                        // not part of the lookup, and on an existing unit it is left as stored.
                        var unitEntity = await db.Units.Where(entity => entity.TenantId == config.TenantId && entity.InstanceId == config.InstanceId && entity.UnitUid == unit.Uid).FirstOrDefaultAsync();
                        if (unitEntity == null)
                        {
                            // DeviceUid, ExternalId and ExternalGroupCode are set only here at
                            // creation; later publishes do not change them on an existing unit.
                            unitEntity = new NwUnitEntity()
                            {
                                Id = _guidGen.Create(),
                                TenantId = config.TenantId,
                                InstanceId = config.InstanceId,
                                DeviceUid = device.Uid,
                                UnitUid = unit.Uid,
                                DisplayName = unit.DisplayName,
                                ExternalId = unit.ExternalId,
                                ExternalGroupCode = unit.ExternalGroupCode
                            };
                            db.Units.Add(unitEntity);
                        }
                        // Display name and the five timing and threshold values are refreshed on
                        // every publish, for new and existing units.
                        unitEntity.DisplayName = unit.DisplayName;
                        unitEntity.MinWarming = unit.MinWarming;
                        unitEntity.WarmupTimeoutSec = unit.WarmupTimeoutSec;
                        unitEntity.MinOptimum = unit.MinOptimum;
                        unitEntity.PeakLifetimeSec = unit.PeakLifetimeSec;
                        unitEntity.CoolingTimeoutSec = unit.CoolingTimeoutSec;
                    }
                }
                //proces declared reading defintions
                foreach (var item in deviceGroup.DeclaredReadingDefinitions)
                {
                    // Definitions are keyed by tenant, instance and definition UID; the device
                    // group they are declared in is not part of the key.
                    var entity1 = await db.ReadingDefinitions
                        .Where(entity => entity.TenantId == config.TenantId && entity.InstanceId == config.InstanceId && entity.ReadingDefinitionUid == item.Uid)
                        .FirstOrDefaultAsync();
                    if (entity1 == null)
                    {
                        // ExternalId and ExternalGroupCode are written only on creation; the
                        // fields set below are refreshed on every publish.
                        entity1 = new NwReadingDefEntity()
                        {
                            Id = _guidGen.Create(),
                            TenantId = config.TenantId,
                            InstanceId = config.InstanceId,
                            ReadingDefinitionUid = item.Uid,
                            ExternalId = item.ExternalId,
                            ExternalGroupCode = item.ExternalGroupCode
                        };
                        db.ReadingDefinitions.Add(entity1);
                    }
                    entity1.ReadingType = item.DataType;
                    entity1.MeasurementUnit = item.MeasurementUnit;
                    entity1.ArrayStartIdx = item.ArrayStartIdx;
                    entity1.ArrayEndIdx = item.ArrayEndIdx;
                    entity1.ExtraProps = item.ExtraProps;
                    entity1.DisplayName = item.DisplayName;
                    entity1.AggregationMethod = item.AggregationMethod;
                }
            }

            // One commit covers all devices, units and definitions of this config, so a failing
            // save stores none of them.
            return await db.SaveChangesAsync() > 0;
        }

        /// <summary>
        /// Runs the four typed publishers in a fixed order, each with its own context and commit.
        /// Each call sits left of &amp;&amp; ok so it is always evaluated; with ok on the left, one
        /// false result would skip the remaining publishers. The result is true only if all four
        /// return true, and rows committed by an earlier publisher stay stored when a later one
        /// fails or throws.
        /// </summary>
        public async Task<bool> PublishValuesAsync(DataReadingResult data)
        {
            bool ok = await PublishNumericValuesAsync(data); 
            ok = await PublishGuidValuesAsync(data) && ok;   
            ok = await PublishDateTimeValuesAsync(data) && ok;
            ok = await PublishStringValuesAsync(data) && ok; 

            return ok;
        }

        /// <summary>
        /// Appends one numeric row per published value, with no check for existing rows. Returns
        /// true when there is nothing to write, and otherwise whether SaveChangesAsync wrote any
        /// row.
        /// </summary>
        public async Task<bool> PublishNumericValuesAsync(DataReadingResult data)
        {
            await using var db = new NwDataDbContext(_sinkConfig.DbType, _sinkConfig.ConnectionString);

            // Taken once before the loop, so every row of this call gets the same InsertedOn.
            var now = NwTimeService.UtcNow;
            // With DiscardZeroValues true, values of exactly 0 are dropped: values 0, 2.5 and 0
            // give one row; with it false all three are kept.
            var discardZeroValues = _sinkConfig.DiscardZeroValues;

            // Deferred query: the Any, Count and foreach below each re-run the filtering and
            // projection over data.Readings. Each reading is paired with each of its values, so a
            // reading with three indexed values yields three rows.
            var numbericReadings =
               data.Readings.FilterNumericReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r.Values.FilterNumericReadingValues()
                                        .Select(nv => new { r, nv }))
                .Where(c => !discardZeroValues || c.nv.Value != 0)
                .Select(c => new
                {
                    Uid = c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    ReceivedOnUtc = c.r.ReceivedOnUtc,
                    Index = c.nv.Index,
                    CorrelationId = c.nv.CorrelationId,
                    Value = c.nv.Value,
                    c.r.MeasurementUnit,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp,
                    c.r.IsExpression,
                    c.r.AggregationMethod
                });

            // An empty result counts as success, so a batch with no values of this type does not
            // make PublishValuesAsync return false.
            if (!numbericReadings.Any())
            {
                _log.Information($"{nameof(DatabasePublishService)}: No numeric values to publish. {nameof(_sinkConfig.DiscardZeroValues)}={discardZeroValues}, {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");
                return true;
            }
            else
            {
                _log.Information($"{nameof(DatabasePublishService)}: Will publish {numbericReadings.Count()} numeric values. {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");

                foreach (var reading in numbericReadings)
                {
                    var entity = new NwDataNumericEntity()
                    {
                        Id = _guidGen.Create(),
                        TenantId = data.TenantId,
                        InstanceId = data.InstanceId,
                        ReadingDefinitionUid = reading.Uid,
                        ExternalId = reading.ReadingDefinitionExternalId,
                        InsertedOn = now,
                        Time = reading.ReceivedOnUtc,
                        SourceUtcTimestamp = reading.SourceUtcTimestamp,
                        ServerUtcTimestamp = reading.ServerUtcTimestamp,
                        Index = reading.Index,
                        CorrelationId = reading.CorrelationId,
                        Value = reading.Value,
                        IsExpression = reading.IsExpression,
                        IsManualEntry = false,
                        VersionNo = data.VersionNo,
                        IsSimulation = data.IsSimulation,
                        AggregationMethod = reading.AggregationMethod
                    };
                    // The local day comes from the receive time and the batch's offset; without
                    // one, the current offset of the machine running this code is used, so the
                    // stored day can depend on where and when the service runs.
                    entity.LocalDataDay = DateTimeOffsetUtils.ToLocalDay(reading.ReceivedOnUtc, data.TimeZoneOffset ?? DateTimeOffset.Now.Offset);
                    db.Add(entity);

                }
                var n = await db.SaveChangesAsync();
                return n > 0;
            }
        }

        /// <summary>
        /// Appends Guid values like the numeric publisher; with PublishOnlyLatestGuidValues set,
        /// each tenant, instance, reading and index keeps only the newest row.
        /// </summary>
        public async Task<bool> PublishGuidValuesAsync(DataReadingResult data)
        {
            await using var db = new NwDataDbContext(_sinkConfig.DbType, _sinkConfig.ConnectionString);

            var now = NwTimeService.UtcNow;
            // Discarding Guid.Empty is turned off in latest-only mode, so an empty Guid still
            // replaces the stored value instead of leaving an older one in place. Example:
            // DiscardEmptyGuid true with latest-only off drops Guid.Empty; with both on it is
            // stored.
            var discardEmptyGuid = _sinkConfig.DiscardEmptyGuid && !_sinkConfig.PublishOnlyLatestGuidValues;

            // The (Guid) casts require every value passed by
            // FilterVariantReadingValues(typeof(Guid)) to be a boxed Guid; any other type throws
            // InvalidCastException during enumeration.
            var guidReadings =
                data.Readings.FilterVariantReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r.Values.FilterVariantReadingValues(typeof(Guid))
                                        .Select(nv => new { r, nv }))
                .Where(c => !discardEmptyGuid || (Guid)c.nv.Value != Guid.Empty)
                .Select(c => new
                {
                    data.TenantId,
                    data.InstanceId,
                    Uid = c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    ReceivedOnUtc = c.r.ReceivedOnUtc,
                    Index = c.nv.Index,
                    CorrelationId = c.nv.CorrelationId,
                    Value = (Guid)c.nv.Value,
                    c.r.MeasurementUnit,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp,
                    c.r.IsExpression
                });

            if (!guidReadings.Any())
            {
                _log.Information($"{nameof(DatabasePublishService)}: No guid values to publish. {nameof(_sinkConfig.DiscardEmptyGuid)}={discardEmptyGuid}, {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");
                return true;
            }
            else
            {
                _log.Information($"{nameof(DatabasePublishService)}: Will publish {guidReadings.Count()} guid values. {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");

                foreach (var reading in guidReadings)
                {
                    // The local filter omits tenant and instance because this context only holds
                    // rows of data.TenantId and data.InstanceId. Example: values A then B for
                    // reading R, index 0 in one batch, with one stored row C: C is deleted, A is
                    // staged then removed, and only B is inserted.
                    if (_sinkConfig.PublishOnlyLatestGuidValues)
                    {
                        // Every stored row for this tenant, instance, reading and index is loaded,
                        // and those rows and any added earlier in this batch are removed.
                        await db.GuidData.Where(x => x.TenantId == reading.TenantId && x.InstanceId == reading.InstanceId
                            && x.ReadingDefinitionUid == reading.Uid
                            && x.Index == reading.Index
                            ).LoadAsync();

                        // Remove only marks the rows; the delete and the new insert are written
                        // together by the single SaveChangesAsync below.
                        db.RemoveRange(db.GuidData.Local.Where(x => x.ReadingDefinitionUid == reading.Uid && x.Index == reading.Index).ToList());
                    }

                    var idx = new NwDataGuidEntity()
                    {
                        Id = _guidGen.Create(),
                        TenantId = data.TenantId,
                        InstanceId = data.InstanceId,
                        ReadingDefinitionUid = reading.Uid,
                        ExternalId = reading.ReadingDefinitionExternalId,
                        InsertedOn = now,
                        Time = reading.ReceivedOnUtc,
                        SourceUtcTimestamp = reading.SourceUtcTimestamp,
                        ServerUtcTimestamp = reading.ServerUtcTimestamp,
                        Index = reading.Index,
                        CorrelationId = reading.CorrelationId,
                        Value = reading.Value,
                        IsExpression = reading.IsExpression,
                        IsManualEntry = false,
                        VersionNo = data.VersionNo,
                        IsSimulation = data.IsSimulation
                    };
                    // LocalDataDay is set after Add; the entity is tracked as Added, so its values
                    // are read at SaveChangesAsync and the day is still stored.
                    db.Add(idx);
                    idx.LocalDataDay = DateTimeOffsetUtils.ToLocalDay(reading.ReceivedOnUtc, data.TimeZoneOffset ?? DateTimeOffset.Now.Offset);
                }
                // Deletes and inserts of the whole batch commit together; in latest-only mode n
                // also counts deleted rows.
                var n = await db.SaveChangesAsync();
                return n > 0;
            }
        }

        /// <summary>
        /// Same flow as the Guid publisher for DateTime values, including latest-only replacement
        /// of earlier rows per reading and index.
        /// </summary>
        public async Task<bool> PublishDateTimeValuesAsync(DataReadingResult data)
        {
            await using var db = new NwDataDbContext(_sinkConfig.DbType, _sinkConfig.ConnectionString);

            var now = NwTimeService.UtcNow;
            // Example: DiscardMinDateTime true with latest-only off drops DateTime.MinValue
            // values; with latest-only on they are stored as the latest value.
            var discardMinDateTime = _sinkConfig.DiscardMinDateTime && !_sinkConfig.PublishOnlyLatestDateTimeValues;

            var dateTimeReadings =
                data.Readings.FilterVariantReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r.Values.FilterVariantReadingValues(typeof(DateTime))
                                        .Select(nv => new { r, nv }))
                .Where(c => !discardMinDateTime || (DateTime)c.nv.Value != DateTime.MinValue)
                .Select(c => new
                {
                    data.TenantId,
                    data.InstanceId,
                    Uid = c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    ReceivedOnUtc = c.r.ReceivedOnUtc,
                    Index = c.nv.Index,
                    CorrelationId = c.nv.CorrelationId,
                    Value = (DateTime)c.nv.Value,
                    c.r.MeasurementUnit,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp,
                    c.r.IsExpression
                });

            if (!dateTimeReadings.Any())
            {
                _log.Information($"{nameof(DatabasePublishService)}: No datetime values to publish. {nameof(_sinkConfig.DiscardMinDateTime)}={discardMinDateTime}, {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");
                return true;
            }
            else
            {
                _log.Information($"{nameof(DatabasePublishService)}: Will publish {dateTimeReadings.Count()} datetime values. {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");

                foreach (var reading in dateTimeReadings)
                {
                    // Stored rows for this key are loaded and removed together with any row of the
                    // same reading and index staged earlier in this batch, so one row per key
                    // remains after the commit.
                    if (_sinkConfig.PublishOnlyLatestDateTimeValues)
                    {
                        await db.DateTimeData.Where(x => x.TenantId == reading.TenantId && x.InstanceId == reading.InstanceId
                            && x.ReadingDefinitionUid == reading.Uid
                            && x.Index == reading.Index
                            ).LoadAsync();

                        db.RemoveRange(db.DateTimeData.Local.Where(x => x.ReadingDefinitionUid == reading.Uid && x.Index == reading.Index).ToList());
                    }

                    // For Postgres, ToUniversalTime treats a value of Unspecified kind as local
                    // time and converts it, while a Utc value is unchanged; other databases get
                    // the value as received.
                    var idx = new NwDataDateTimeEntity()
                    {
                        Id = _guidGen.Create(),
                        TenantId = data.TenantId,
                        InstanceId = data.InstanceId,
                        ReadingDefinitionUid = reading.Uid,
                        ExternalId = reading.ReadingDefinitionExternalId,
                        InsertedOn = now,
                        Time = reading.ReceivedOnUtc,
                        SourceUtcTimestamp = reading.SourceUtcTimestamp,
                        ServerUtcTimestamp = reading.ServerUtcTimestamp,
                        Index = reading.Index,
                        CorrelationId = reading.CorrelationId,
                        // PostgreSQL's timestamp with time zone takes only UTC DateTimes.
                        Value = _sinkConfig.DbType == SupportedDatabases.Postgres ? reading.Value.ToUniversalTime() : reading.Value,
                        IsExpression = reading.IsExpression,
                        IsManualEntry = false,
                        VersionNo = data.VersionNo,
                        IsSimulation = data.IsSimulation
                    };
                    db.Add(idx);
                    idx.LocalDataDay = DateTimeOffsetUtils.ToLocalDay(reading.ReceivedOnUtc, data.TimeZoneOffset ?? DateTimeOffset.Now.Offset);
                }
                var n = await db.SaveChangesAsync();
                return n > 0;
            }
        }

        /// <summary>
        /// Same flow for string values, including the latest-only replacement per reading and
        /// index.
        /// </summary>
        public async Task<bool> PublishStringValuesAsync(DataReadingResult data)
        {
            await using var db = new NwDataDbContext(_sinkConfig.DbType, _sinkConfig.ConnectionString);

            var now = NwTimeService.UtcNow;
            // Blank means null, empty or whitespace only: with DiscardEmptyString on and
            // latest-only off, "", "  " and null are dropped, while " a " is kept unchanged.
            var discardEmptyString = _sinkConfig.DiscardEmptyString && !_sinkConfig.PublishOnlyLatestStringValues;

            // Value as string yields null for a non-string value, so unlike the Guid and DateTime
            // publishers no cast can throw here.
            var strings =
                data.Readings.FilterVariantReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r.Values.FilterVariantReadingValues(typeof(string))
                                        .Select(nv => new { r, nv }))
                .Where(c => !discardEmptyString || !String.IsNullOrWhiteSpace(c.nv.Value as string))
                .Select(c => new
                {
                    data.TenantId,
                    data.InstanceId,
                    Uid = c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    ReceivedOnUtc = c.r.ReceivedOnUtc,
                    Index = c.nv.Index,
                    CorrelationId = c.nv.CorrelationId,
                    Value = c.nv.Value as string,
                    c.r.MeasurementUnit,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp,
                    c.r.IsExpression
                });

            if (!strings.Any())
            {
                _log.Information($"{nameof(DatabasePublishService)}: No string values to publish. {nameof(_sinkConfig.DiscardEmptyString)}={discardEmptyString}, {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");
                return true;
            }
            else
            {
                _log.Information($"{nameof(DatabasePublishService)}: Will publish {strings.Count()} string values. {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");

                foreach (var reading in strings)
                {
                    if (_sinkConfig.PublishOnlyLatestStringValues)
                    {
                        await db.StringData.Where(x => x.TenantId == reading.TenantId && x.InstanceId == reading.InstanceId
                            && x.ReadingDefinitionUid == reading.Uid
                            && x.Index == reading.Index
                            ).LoadAsync();

                        // Same removal rule as for Guid values: stored and earlier-staged rows for
                        // this reading and index are dropped, leaving the last value of the batch.
                        db.RemoveRange(db.StringData.Local.Where(x => x.ReadingDefinitionUid == reading.Uid && x.Index == reading.Index).ToList());
                    }

                    var idx = new NwDataStringEntity()
                    {
                        Id = _guidGen.Create(),
                        TenantId = data.TenantId,
                        InstanceId = data.InstanceId,
                        ReadingDefinitionUid = reading.Uid,
                        ExternalId = reading.ReadingDefinitionExternalId,
                        InsertedOn = now,
                        Time = reading.ReceivedOnUtc,
                        SourceUtcTimestamp = reading.SourceUtcTimestamp,
                        ServerUtcTimestamp = reading.ServerUtcTimestamp,
                        Index = reading.Index,
                        CorrelationId = reading.CorrelationId,
                        Value = reading.Value,
                        IsExpression = reading.IsExpression,
                        IsManualEntry = false,
                        VersionNo = data.VersionNo,
                        IsSimulation = data.IsSimulation
                    };
                    db.Add(idx);
                    idx.LocalDataDay = DateTimeOffsetUtils.ToLocalDay(reading.ReceivedOnUtc, data.TimeZoneOffset ?? DateTimeOffset.Now.Offset);
                }
                var n = await db.SaveChangesAsync();
                return n > 0;
            }
        }



        /// <summary>
        /// Upserts work orders for units and returns true only if SaveChangesAsync wrote a row.
        /// Unlike the value publishers, a null or empty list, or one whose entries all lack an
        /// Order, returns false.
        /// </summary>
        public async Task<bool> PersistWorkOrder(List<MesExternalWorkOrderPayload> workOrders)
        {
            // workOrders?.Where yields null for a null list, which the next check treats like an
            // empty one.
            var validOrders =workOrders?.Where(x => x.Order != null)?.ToList();
            if (validOrders == null || validOrders.Count <= 0)
            {
                _log.Information($"DatabasePublishService: No work orders to persist");
                return false;
            }
            else
            {
                _log.Information($"{nameof(DatabasePublishService)}: Will persist {validOrders.Count} work orders");
                await using var db = new NwDataDbContext(_sinkConfig.DbType, _sinkConfig.ConnectionString);


                foreach (var payload in validOrders)
                {
                    // Entries without Stock are skipped; they are still counted in the number
                    // logged above.
                    if (payload?.Stock != null)
                    {
                        // The lookup always narrows to the payload unit's tenant, instance, device
                        // and unit, and adds the order ExternalId and StockExternalId filters only
                        // when those are non-blank. Example: with both blank, the first work order
                        // stored for that unit matches and is overwritten; with only ExternalId
                        // set, stock plays no part in the match.
                        var entity = await db.WorkOrders
                            .WhereIf(!string.IsNullOrWhiteSpace(payload.Order.ExternalId), x => x.ExternalId == payload.Order.ExternalId)
                            .WhereIf(!string.IsNullOrWhiteSpace(payload.StockExternalId), x => x.StockExternalId == payload.StockExternalId)
                            .Where(x => x.TenantId == payload.Unit.TenantId)
                            .Where(x => x.InstanceId == payload.Unit.InstanceId)
                            .Where(x => x.DeviceUid == payload.Unit.DeviceUid)
                            .Where(x => x.UnitUid == payload.Unit.UnitUid)
                            .FirstOrDefaultAsync()
                            ;

                        if (entity == null)
                        {
                            // The unit keys and the order ExternalId are set only at creation.
                            entity = new NwWorkOrderEntity()
                            {
                                Id = _guidGen.Create(),
                                TenantId = payload.Unit.TenantId,
                                InstanceId = payload.Unit.InstanceId,
                                DeviceUid = payload.Unit.DeviceUid,
                                UnitUid = payload.Unit.UnitUid,
                                ExternalId = payload.Order.ExternalId
                            };
                            db.WorkOrders.Add(entity);
                        }
                        entity.OrderNo = payload.Order.OrderNo;
                        entity.Description = payload.Order.Description;
                        entity.ExternalGroupCode = payload.Order.ExternalGroupCode;
                        entity.DisplayName = payload.Order.DisplayName;
                        // Both times pass through ToUniversalTime before storing; a null
                        // EndedOnUtc stays null.
                        entity.StartedOnUtc = payload.Order.StartedOnUtc.ToUniversalTime();
                        entity.EndedOnUtc = payload.Order.EndedOnUtc?.ToUniversalTime();
                        entity.StockNo = payload.Stock.StockNo;
                        // The stored stock external id comes from payload.Stock, while the lookup
                        // above matched on payload.StockExternalId.
                        entity.StockExternalId = payload.Stock.StockExternalId;
                        // Cycle fields change only when a valid StockCycle is present; otherwise
                        // an existing row keeps the values from an earlier persist.
                        if (payload.StockCycle?.IsValid == true)
                        {
                            entity.StockCycle = payload.StockCycle.Duration;
                            entity.StockCycleType = payload.StockCycle.Type.Code();
                            entity.StockCycleDurationType = payload.StockCycle.DurationType.Code();
                        }

                    }

                }

                // One commit covers all orders, so a failing save stores none of them.
                var n = await db.SaveChangesAsync();
                return n > 0;
            }
        }
    }
}
