/*
 * Writes collected sensor readings, data-collector configuration, alert results and work orders
 * into a RethinkDB database named by the sink config. All of them share one lazily opened
 * connection held in _conn: each public method first calls GetConnection and returns false when no
 * open connection is available. CreateDbAnTablesIfNotExist is meant to run before publishing,
 * since each write targets one of eight fixed tables that it creates when missing. Readings are
 * split by value type into numeric, guid, datetime and string tables, with optional discarding of
 * zero, empty or minimum values. Work orders and configuration are upserted by searching with a
 * filter document first.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RethinkDb.Driver;
using RethinkDb.Driver.Ast;
using RethinkDb.Driver.Model;
using RethinkDb.Driver.Net;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Data.Entities;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.WorkOrder;
using Lorvilio.NightWatch.TimeService;
using static RethinkDb.Driver.RethinkDB;

namespace Lorvilio.NightWatch.Data.Services
{
    /// <summary>
    /// Holds one connection per instance and builds every query from the configured database name,
    /// so one instance serves exactly one database.
    /// </summary>
    public class ReThinkDbPublishService
    {
        /// <summary>
        /// Supplies host, port, credentials, database name and the Discard* flags read by the
        /// reading publishers.
        /// </summary>
        private readonly ReThinkDbSinkConfig _sinkConfig;
        /// <summary>
        /// Creates the Id of every reading and work-order document this class builds; the argument
        /// selects the sequential layout of the generated Guids.
        /// </summary>
        private readonly GuidGenerator _guidGen;
        private readonly RethinkDB _reThinkDbClient = R;
        /// <summary>
        /// Created on the first GetConnection call and reused for every later call; it is reopened
        /// in place instead of being replaced.
        /// </summary>
        private Connection _conn;
        private readonly INightWatchLogger _log;
        /// <summary>
        /// Table names come from the entity type name minus "Entity", e.g. NwDataNumericEntity
        /// gives the table "NwDataNumeric".
        /// </summary>
        private readonly string numericTableName = nameof(Data.Entities.NwDataNumericEntity).Replace("Entity", "");
        private readonly string stringTableName = nameof(Data.Entities.NwDataStringEntity).Replace("Entity", "");
        private readonly string guidTableName = nameof(Data.Entities.NwDataGuidEntity).Replace("Entity", "");
        private readonly string datetimeTableName = nameof(Data.Entities.NwDataDateTimeEntity).Replace("Entity", "");
        private readonly string workOrderTableName = nameof(NwWorkOrderEntity).Replace("Entity", "");
        /// <summary>
        /// The configuration and alert tables keep the full type name, e.g. "DataCollectorConfig",
        /// with nothing stripped.
        /// </summary>
        private readonly string dataCollectorConfigTableName = nameof(DataCollectorConfig);
        private readonly string readingAlertTableName = nameof(ReadingAlertStatusResult);
        private readonly string deviceAlertTableName = nameof(DeviceAlertStatusResult);
        /// <summary>
        /// The eight table names that CreateDbAnTablesIfNotExist checks and creates; it is filled
        /// once in the constructor.
        /// </summary>
        private List<string> reThinkTableList = null;

        /// <summary>
        /// Becomes true after the first creation attempt, whether it succeeded or failed, so later
        /// calls do not try again.
        /// </summary>
        public bool AttemptedToCreateDbAndTables { get; private set; }

        /// <summary>
        /// The logger is optional; without one, a null logger is used so the _log calls below never
        /// need null checks.
        /// </summary>
        public ReThinkDbPublishService(ReThinkDbSinkConfig sinkConfig, INightWatchLogger logger = null)
        {
            _sinkConfig = sinkConfig;
            _guidGen = new GuidGenerator(SequentialGuidType.PostgreOrMySql);
            // ForContext tags every log entry written by this instance with this class.
            _log = (logger ?? NullNightWatchLogger.Instance).ForContext(GetType());

            // Order here is the order in which missing tables are created.
            reThinkTableList = new List<string>()
            {
                numericTableName, stringTableName, guidTableName, datetimeTableName,
                dataCollectorConfigTableName, workOrderTableName, readingAlertTableName, deviceAlertTableName
            };

            // Connects eagerly; a failure is only logged, so construction still succeeds and later
            // calls retry through GetConnection.
            GetConnection();
        }

        /// <summary>
        /// Returns the shared connection and whether it is usable. On any exception it returns
        /// whatever _conn already held, which is null if the first connect failed, together with
        /// false. Callers check both parts of the tuple.
        /// </summary>
        public (Connection Conn, bool Connected) GetConnection()
        {
            try
            {
                // Only the first successful call builds and connects; afterwards the existing
                // connection object is kept.
                _conn = _conn ?? R.Connection()
                    .Hostname(_sinkConfig.Host)
                    .Port(_sinkConfig.Port)
                    .User(_sinkConfig.UserName, _sinkConfig.Password)
                    .Db(_sinkConfig.Database)
                    .Timeout(30)
                    .Connect();

                // A connection that was built but has since closed is reopened on the same object,
                // so callers always see one _conn.
                if (!_conn.Open)
                    _conn.Reconnect();

                return (_conn, true);
            }
            catch (Exception ex)
            {
                // Logs host, port, user and database name so the failing target can be identified;
                // the password is not included.
                _log.Error(ex, $"{nameof(ReThinkDbPublishService)}: Connection error - Host:{_sinkConfig.Host},Port:{_sinkConfig.Port},User:{_sinkConfig.UserName},DefaultDB:{_sinkConfig.Database}");
                return (_conn, false);
            }
        }

        /// <summary>
        /// Runs at most once per instance. Creates the configured database if the server does not
        /// list it, then creates each of the eight tables missing from that database. Errors are
        /// logged and swallowed, so a caller cannot tell success from failure except through the
        /// log.
        /// </summary>
        public void CreateDbAnTablesIfNotExist()
        {
            // A second call only logs and returns, even if the first attempt failed part way.
            if (AttemptedToCreateDbAndTables)
            {
                _log.Information($"ReThinkDB Database '{_sinkConfig.Database}' database and table creation already attempted");
                return;                
            }

            try
            {                
                _log.Information($"ReThinkDB Database '{_sinkConfig.Database}' trying to create database and tables");
                // Uses the same shared connection as the publish methods.
                var (conn, isConnected) = GetConnection();
                if (conn == null || !isConnected)
                {
                    _log.Error($"ReThinkDB Database '{_sinkConfig.Database}' connection is not open");                    
                }
 
                // The database list is read back as JSON text and parsed into names, e.g.
                // ["rethinkdb","test"], then checked with an exact, case-sensitive Contains.
                var responseFromGetDbs = _reThinkDbClient.DbList().Run(conn);
                var arrayOfDbs = JsonConvert.DeserializeObject<List<string>>(responseFromGetDbs.ToString());
                if (!arrayOfDbs.Contains(_sinkConfig.Database))
                {
                    // Creating the database must come before listing its tables, because TableList
                    // on a missing database fails.
                    _reThinkDbClient.DbCreate(_sinkConfig.Database).Run(conn);
                    _log.Information($"ReThinkDB Database '{_sinkConfig.Database}' created");
                }

                //Create default tables if do not exist
                var responseFromGetDbRoles = _reThinkDbClient.Db(_sinkConfig.Database).TableList().Run(conn);
                // The table list is parsed the same way as the database list; an empty database
                // gives an empty list and all eight tables are created.
                var arrayOfExistingTables = JsonConvert.DeserializeObject<List<string>>(responseFromGetDbRoles.ToString());
                foreach (var table in reThinkTableList)
                {
                    // Only missing tables are created, so existing tables and their data are left
                    // untouched.
                    if (!arrayOfExistingTables.Contains(table))
                    {
                        _reThinkDbClient.Db(_sinkConfig.Database).TableCreate(table).Run(conn);
                        _log.Information($"ReThinkDB Table '{table}' created");
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"{nameof(ReThinkDbPublishService)}: CreateDbAnTablesIfNotExist error - Host:{_sinkConfig.Host},Port:{_sinkConfig.Port},User:{_sinkConfig.UserName},DefaultDB:{_sinkConfig.Database}");                
            }
            finally
            {
                // Set in finally so that an exception also counts as an attempt.
                AttemptedToCreateDbAndTables = true;
            }
        }
                
        /// <summary>
        /// Upserts one configuration document keyed by Uid, TenantId and InstanceId. If the first
        /// buffered batch of the search holds any match, every matching document is updated with
        /// the whole config; otherwise config is inserted as a new document. Returns true when
        /// something was inserted or replaced; RethinkDB reports an update whose values are all
        /// unchanged as unchanged rather than replaced, so that case returns false.
        /// </summary>
        public async Task<bool> PublishConfigAsync(DataCollectorConfig config)
        {
            _log.Information($"ReThinkDB Database '{_sinkConfig.Database}' publishing configuration");

            var utcNow = NwTimeService.UtcNow;
            
            var dataCollectorVersion = config.VersionNo;
            // Only these three properties form the filter; other config fields, VersionNo
            // included, do not affect which documents match.
            var doc = new
            {
                config.Uid,
                config.TenantId,
                config.InstanceId
            };

            var (conn, isConnected) = GetConnection();
            if (conn == null || !isConnected)
            {
                _log.Error($"ReThinkDB Database '{_sinkConfig.Database}' connection is not open");
                return false;
            }

            // Filter with an anonymous object matches documents whose fields equal all three
            // values.
            var searchResult = await _reThinkDbClient.Db(_sinkConfig.Database).Table(dataCollectorConfigTableName).Filter(doc).RunCursorAsync<object>(conn);

            Result resp;
            // BufferedItems is null-checked, and a null or empty buffer leads to the insert
            // branch.
            if (searchResult.BufferedItems?.Count > 0)
            {
                resp = await _reThinkDbClient.Db(_sinkConfig.Database)
                        .Table(dataCollectorConfigTableName)
                        .Filter(doc)
                        .Update(config)
                        .RunWriteAsync(conn);
            }
            else
            {
                resp = await _reThinkDbClient.Db(_sinkConfig.Database)
                         .Table(dataCollectorConfigTableName)
                         .Insert(config)
                         .RunWriteAsync(conn);
            }

            return resp.Inserted > 0 || resp.Replaced != default;
        }

        /// <summary>
        /// Calls the four typed publishers in sequence and returns true only if all four do. Each
        /// awaited call sits left of &amp;&amp; so it always runs, even after an earlier false;
        /// e.g. numeric false and guid true gives ok = true &amp;&amp; false = false. An exception
        /// from any of them is not caught here and stops the remaining ones.
        /// </summary>
        public async Task<bool> PublishValuesAsync(DataReadingResult data)
        {
            var ok = await PublishNumericValuesAsync(data);
            ok = await PublishGuidValuesAsync(data) && ok;
            ok = await PublishDateTimeValuesAsync(data) && ok;
            ok = await PublishStringValuesAsync(data) && ok;

            return ok;
        }

        /// <summary>
        /// Turns every numeric value of the publishable readings into one NwDataNumericEntity and
        /// writes them with a single batch insert. A reading with three values yields three
        /// documents that share the reading fields and differ in Index, CorrelationId and Value.
        /// Returns true when nothing is left to publish, and otherwise true only if the insert
        /// reports any inserted document.
        /// </summary>
        public async Task<bool> PublishNumericValuesAsync(DataReadingResult data)
        {
            var (conn, isConnected) = GetConnection();
            if (conn == null || !isConnected)
            {
                _log.Error($"ReThinkDB Database '{_sinkConfig.Database}' connection is not open");
                return false;
            }

            var utcNow = NwTimeService.UtcNow;
            
            // Read once so the whole batch uses the same setting.
            var discardZeroValues = _sinkConfig.DiscardZeroValues;
            
            // The query is deferred, so Any, Count and the foreach below each evaluate it again
            // over data.Readings.
            var publishData =
                data.Readings.FilterNumericReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r.Values.FilterNumericReadingValues(), (r, nv) => new { r, nv })
                .Where(c => !discardZeroValues || c.nv.Value != 0)
                .Select((c) => new
                {
                    c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    c.r.ReceivedOnUtc,
                    c.nv.Index,
                    c.nv.CorrelationId,
                    c.nv.Value,
                    c.r.MeasurementUnit,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp,
                    c.r.IsExpression
                });

            // An empty result counts as success, so PublishValuesAsync is not failed by readings
            // that hold no numeric values.
            if (publishData == null || !publishData.Any())
            {
                _log.Information($"{nameof(ReThinkDbPublishService)}: No numeric values to publish. {nameof(_sinkConfig.DiscardZeroValues)}={discardZeroValues}, TenantId={data.TenantId}. InstanceId={data.InstanceId}");
                return true;
            }

            _log.Information($"{nameof(ReThinkDbPublishService)}: Will publish {publishData.Count()} numeric values. TenantId={data.TenantId}. InstanceId={data.InstanceId}");

            var entities = new List<NwDataNumericEntity>();
            foreach (var nr in publishData)
            {
                // Every document gets a new Id here, while InsertedOn is the single utcNow taken
                // once for the whole batch.
                var rea = new NwDataNumericEntity
                {
                    Id = _guidGen.Create(),
                    TenantId = data.TenantId,
                    InstanceId = data.InstanceId,
                    ReadingDefinitionUid = nr.ReadingDefUid,
                    ExternalId = nr.ReadingDefinitionExternalId,
                    InsertedOn = utcNow,
                    Time = nr.ReceivedOnUtc,
                    SourceUtcTimestamp = nr.SourceUtcTimestamp,
                    ServerUtcTimestamp = nr.ServerUtcTimestamp,
                    Index = nr.Index,
                    CorrelationId = nr.CorrelationId,
                    Value = nr.Value,
                    IsExpression = nr.IsExpression,
                    IsManualEntry = false,
                    VersionNo = data.VersionNo,
                    IsSimulation = data.IsSimulation,
                };

                // LocalDataDay uses the reading's own time-zone offset when given, and otherwise
                // the offset of the machine running this code at the moment of the call.
                rea.LocalDataDay = nr.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset);
                entities.Add(rea);
            }

            // One insert for the whole list; the database writes each document separately, so a
            // partial insert still returns true when at least one document went in.
            var response = await _reThinkDbClient.Db(_sinkConfig.Database)
                .Table(numericTableName)
                .Insert(entities)
                .RunWriteAsync(conn);

            return response.Inserted != default;
        }

        /// <summary>
        /// Same flow as PublishNumericValuesAsync, for variant values of type Guid, written to the
        /// guid table. With DiscardEmptyGuid set, Guid.Empty values are dropped before any document
        /// is built.
        /// </summary>
        public async Task<bool> PublishGuidValuesAsync(DataReadingResult data)
        {
            var (conn, isConnected) = GetConnection();
            if (conn == null || !isConnected)
            {
                _log.Error($"ReThinkDB Database '{_sinkConfig.Database}' connection is not open");
                return false;
            }

            var utcNow = NwTimeService.UtcNow;
            var discardEmptyGuid = _sinkConfig.DiscardEmptyGuid;
            
            var publishData = 
                data.Readings.FilterVariantReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r.Values.FilterVariantReadingValues(typeof(Guid)), (r, nv) => new { r, nv })
                .Where(c => !discardEmptyGuid || (Guid)c.nv.Value != Guid.Empty)
                .Select(c => new
                {
                    data.TenantId,
                    data.InstanceId,
                    c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    c.r.ReceivedOnUtc,
                    c.nv.Index,
                    c.nv.CorrelationId,
                    Value = (Guid)c.nv.Value,
                    c.r.MeasurementUnit,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp,
                    c.r.IsExpression
                });

            // An empty result returns true, the same as for numeric values.
            if (publishData == null || !publishData.Any())
            {
                _log.Information($"{nameof(ReThinkDbPublishService)}: No guid values to publish. {nameof(_sinkConfig.DiscardEmptyGuid)}={discardEmptyGuid}, TenantId={data.TenantId}. InstanceId={data.InstanceId}");
                return true;
            }

            _log.Information($"{nameof(ReThinkDbPublishService)}: Will publish {publishData.Count()} guid values. TenantId={data.TenantId}. InstanceId={data.InstanceId}");
            var entities = new List<Data.Entities.NwDataGuidEntity>();

            foreach (var nr in publishData)
            {
                // Fields are filled the same way as numeric documents, including the shared
                // InsertedOn and a new sequential Id per value.
                var rea = new Data.Entities.NwDataGuidEntity
                {
                    Id = _guidGen.Create(),
                    TenantId = data.TenantId,
                    InstanceId = data.InstanceId,
                    ReadingDefinitionUid = nr.ReadingDefUid,
                    ExternalId = nr.ReadingDefinitionExternalId,                    
                    InsertedOn = utcNow,
                    Time = nr.ReceivedOnUtc,
                    SourceUtcTimestamp = nr.SourceUtcTimestamp,
                    ServerUtcTimestamp = nr.ServerUtcTimestamp,
                    Index = nr.Index,
                    CorrelationId = nr.CorrelationId,
                    Value = nr.Value,
                    IsExpression = nr.IsExpression,
                    IsManualEntry = false,                    
                    VersionNo = data.VersionNo,
                    IsSimulation = data.IsSimulation,
                };

                // Same local-day rule as for numeric values: the reading's offset, else the
                // machine's current offset.
                rea.LocalDataDay = nr.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset);
                entities.Add(rea);
            }

            // A single batch insert into the guid table; true when any document was inserted.
            var response = await _reThinkDbClient.Db(_sinkConfig.Database)
                .Table(guidTableName)
                .Insert(entities)
                .RunWriteAsync(conn);

            return response.Inserted != default;
        }

        /// <summary>
        /// Same flow as PublishNumericValuesAsync, for variant values of type DateTime, written to
        /// the datetime table. With DiscardMinDateTime set, values equal to DateTime.MinValue are
        /// dropped.
        /// </summary>
        public async Task<bool> PublishDateTimeValuesAsync(DataReadingResult data)
        {
            var (conn, isConnected) = GetConnection();
            if (conn == null || !isConnected)
            {
                _log.Error($"ReThinkDB Database '{_sinkConfig.Database}' connection is not open");
                return false;
            }

            var utcNow = NwTimeService.UtcNow;
            var discardMinDateTime = _sinkConfig.DiscardMinDateTime;
            
            var publishData =
                data.Readings.FilterVariantReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r.Values.FilterVariantReadingValues(typeof(DateTime)), (r, nv) => new { r, nv })
                .Where(c => !discardMinDateTime || (DateTime)c.nv.Value != DateTime.MinValue)
                .Select(c => new
                {
                    data.TenantId,
                    data.InstanceId,
                    c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    c.r.ReceivedOnUtc,
                    c.nv.Index,
                    c.nv.CorrelationId,
                    Value = (DateTime)c.nv.Value,
                    c.r.MeasurementUnit,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp,
                    c.r.IsExpression
                });

            // An empty result returns true, the same as for the other value types.
            if (publishData == null || !publishData.Any())
            {
                _log.Information($"{nameof(ReThinkDbPublishService)}: No datetime values to publish. {nameof(_sinkConfig.DiscardMinDateTime)}={discardMinDateTime}, TenantId={data.TenantId}. InstanceId={data.InstanceId}");
                return true;
            }

            _log.Information($"{nameof(ReThinkDbPublishService)}: Will publish {publishData.Count()} datetime values. TenantId={data.TenantId}. InstanceId={data.InstanceId}");
            var entities = new List<Data.Entities.NwDataDateTimeEntity>();

            foreach (var nr in publishData)
            {
                var rea = new Data.Entities.NwDataDateTimeEntity
                {
                    Id = _guidGen.Create(),
                    TenantId = data.TenantId,
                    InstanceId = data.InstanceId,
                    ReadingDefinitionUid = nr.ReadingDefUid,
                    ExternalId = nr.ReadingDefinitionExternalId,                    
                    InsertedOn = utcNow,
                    Time = nr.ReceivedOnUtc,
                    SourceUtcTimestamp = nr.SourceUtcTimestamp,
                    ServerUtcTimestamp = nr.ServerUtcTimestamp,
                    Index = nr.Index,
                    CorrelationId = nr.CorrelationId,
                    Value = nr.Value,
                    IsExpression = nr.IsExpression,
                    IsManualEntry = false,                    
                    VersionNo = data.VersionNo,
                    IsSimulation = data.IsSimulation,
                };
                // LocalDataDay is derived from the time the reading was received, not from the
                // DateTime value stored.
                rea.LocalDataDay = nr.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset);
                entities.Add(rea);
            }

            // A single batch insert into the datetime table; true when any document was inserted.
            var response = await _reThinkDbClient.Db(_sinkConfig.Database)
                .Table(datetimeTableName)
                .Insert(entities)
                .RunWriteAsync(conn);

            return response.Inserted != default;
        }

        /// <summary>
        /// Same flow as PublishNumericValuesAsync, for variant values of type string, written to
        /// the string table. With DiscardEmptyString set, null, empty and whitespace-only values
        /// such as "  " are dropped.
        /// </summary>
        public async Task<bool> PublishStringValuesAsync(DataReadingResult data)
        {
            var (conn, isConnected) = GetConnection();
            if (conn == null || !isConnected)
            {
                _log.Error($"ReThinkDB Database '{_sinkConfig.Database}' connection is not open");
                return false;
            }

            var utcNow = NwTimeService.UtcNow;
            
            var discardEmptyString = _sinkConfig.DiscardEmptyString;
            
            var publishData =
                data.Readings.FilterVariantReadings()
                .Where(c => c.CanBePublishedToSinks)
                .SelectMany(r => r.Values.FilterVariantReadingValues(typeof(string)), (r, nv) => new { r, nv })
                .Where(c => !discardEmptyString || !string.IsNullOrWhiteSpace(c.nv.Value as string))
                .Select(c => new
                {
                    data.TenantId,
                    data.InstanceId,
                    c.r.ReadingDefUid,
                    c.r.ReadingDefinitionExternalId,
                    c.r.ReadingDefinitionName,
                    c.r.ReceivedOnUtc,
                    c.nv.Index,
                    c.nv.CorrelationId,
                    Value = (string)c.nv.Value,
                    c.r.MeasurementUnit,
                    c.r.SourceUtcTimestamp,
                    c.r.ServerUtcTimestamp,
                    c.r.IsExpression
                });

            // An empty result returns true, the same as for the other value types.
            if (publishData == null || !publishData.Any())
            {
                _log.Information($"{nameof(ReThinkDbPublishService)}: No string values to publish. {nameof(_sinkConfig.DiscardEmptyString)}={discardEmptyString}, TenantId={data.TenantId}. InstanceId={data.InstanceId}");
                return true;
            }

            _log.Information($"{nameof(ReThinkDbPublishService)}: Will publish {publishData.Count()} string values. TenantId={data.TenantId}. InstanceId={data.InstanceId}");
            var entities= new List<Data.Entities.NwDataStringEntity>();

            foreach (var nr in publishData)
            {
                var rea = new Data.Entities.NwDataStringEntity
                {
                    Id = _guidGen.Create(),
                    TenantId = data.TenantId,
                    InstanceId = data.InstanceId,
                    ReadingDefinitionUid = nr.ReadingDefUid,
                    ExternalId = nr.ReadingDefinitionExternalId,                    
                    InsertedOn = utcNow,
                    Time = nr.ReceivedOnUtc,
                    SourceUtcTimestamp = nr.SourceUtcTimestamp,
                    ServerUtcTimestamp = nr.ServerUtcTimestamp,
                    Index = nr.Index,
                    CorrelationId = nr.CorrelationId,
                    Value = nr.Value,
                    IsExpression = nr.IsExpression,
                    IsManualEntry = false,                    
                    VersionNo = data.VersionNo,
                    IsSimulation = data.IsSimulation,
                };

                // Same local-day rule as for the other value types.
                rea.LocalDataDay = nr.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset);
                entities.Add(rea);
            }

            // A single batch insert into the string table; true when any document was inserted.
            var response = await _reThinkDbClient.Db(_sinkConfig.Database)
                .Table(stringTableName)
                .Insert(entities)
                .RunWriteAsync(conn);

            return response.Inserted != default;
        }

        /// <summary>
        /// Inserts the alert documents exactly as given, in one batch, with no Id assignment or
        /// filtering here. An empty list inserts nothing and returns false. Unlike the reading
        /// publishers, any exception is logged and turned into false.
        /// </summary>
        public async Task<bool> SaveReadingAlerts(List<ReadingAlertStatusResultSurrogate> alerts)
        {
            try
            {
                var (conn, isConnected) = GetConnection();
                if (conn == null || !isConnected)
                {
                    _log.Error($"ReThinkDB Database '{_sinkConfig.Database}' connection is not open");
                    return false;
                }

                var response = await _reThinkDbClient.Db(_sinkConfig.Database)
                    .Table(readingAlertTableName)
                    .Insert(alerts)
                    .RunWriteAsync(conn);

                // True when at least one alert document was inserted.
                return response.Inserted != default;
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"{nameof(ReThinkDbPublishService)}: SaveReadingAlerts error - Host:{_sinkConfig.Host},Port:{_sinkConfig.Port},User:{_sinkConfig.UserName},DefaultDB:{_sinkConfig.Database}");
                return false;
            }
        }

        /// <summary>
        /// Same behaviour as SaveReadingAlerts, writing to the device alert table: one batch
        /// insert, false on an empty list, a closed connection or any exception.
        /// </summary>
        public async Task<bool> SaveDeviceAlerts(List<DeviceAlertStatusResultSurrogate> alerts)
        {
            try
            {
                var (conn, isConnected) = GetConnection();
                if (conn == null || !isConnected)
                {
                    _log.Error($"ReThinkDB Database '{_sinkConfig.Database}' connection is not open");
                    return false;
                }
 
                var response = await _reThinkDbClient.Db(_sinkConfig.Database)
                    .Table(deviceAlertTableName)
                    .Insert(alerts)
                    .RunWriteAsync(conn);

                // True when at least one device alert document was inserted.
                return response.Inserted != default;
            }
            catch (Exception ex)
            {
                _log.Error(ex, $"{nameof(ReThinkDbPublishService)}: SaveDeviceAlerts error - Host:{_sinkConfig.Host},Port:{_sinkConfig.Port},User:{_sinkConfig.UserName},DefaultDB:{_sinkConfig.Database}");
                return false;
            }
        }

        /// <summary>
        /// Upserts work orders one payload at a time. Each payload with an order and stock is
        /// looked up by tenant, instance, device and unit, plus ExternalId and StockExternalId when
        /// present; a match is updated in place, and otherwise a new entity is queued. Queued
        /// entities are inserted in one batch after the loop. Returns true when anything was
        /// inserted or replaced. Exceptions are not caught here.
        /// </summary>
        public async Task<bool> PersistWorkOrder(List<MesExternalWorkOrderPayload> workOrders)
        {
            var (conn, isConnected) = GetConnection();
            if (conn == null || !isConnected)
            {
                _log.Error($"ReThinkDB Database '{_sinkConfig.Database}' connection is not open");
                return false;
            }

            ulong totalInserts = 0;
            ulong totalUpdates = 0;
            List<NwWorkOrderEntity> entitiesNew = null;

            // Payloads without an Order are dropped up front; a null list or a list with no usable
            // payload logs and returns false.
            var isList = workOrders?.Where(x => x.Order != null).ToList();
            if (isList?.Count is not > 0)
            {
                _log.Information($"{nameof(ReThinkDbPublishService)}: No work orders to persist");
                return false;
            }
            else
            {
                _log.Information($"{nameof(ReThinkDbPublishService)}: Will persist {isList.Count} work orders");
                entitiesNew = new List<NwWorkOrderEntity>();                
            }
            
            foreach (var x in isList)
            {
                // Payloads without Stock are skipped, since _SetWorkOrderFields reads Stock
                // fields.
                if (x?.Stock == null) continue;
                
                // An ExpandoObject lets the two optional keys be left out entirely; e.g. a payload
                // with a blank StockExternalId filters only on tenant, instance, device, unit and
                // ExternalId.
                dynamic filterDoc = new ExpandoObject();
                filterDoc.TenantId = x.Unit.TenantId;
                filterDoc.InstanceId = x.Unit.InstanceId;
                filterDoc.DeviceUid = x.Unit.DeviceUid;
                filterDoc.UnitUid = x.Unit.UnitUid;
                if (!string.IsNullOrWhiteSpace(x.Order?.ExternalId))
                    filterDoc.ExternalId = x.Order.ExternalId;
                // The filter uses the payload's own StockExternalId, while the stored
                // StockExternalId is copied from payload.Stock by _SetWorkOrderFields.
                if (!string.IsNullOrWhiteSpace(x.StockExternalId))
                    filterDoc.StockExternalId = x.StockExternalId;                

                var searchResult = await _reThinkDbClient.Db(_sinkConfig.Database).Table(workOrderTableName).Filter(filterDoc).RunCursorAsync<NwWorkOrderEntity>(conn);
                // New entities are inserted only after the loop, so two payloads in one call with
                // the same key both find nothing and are both queued for insert.
                if (searchResult.BufferedItems?.Count == 0)
                {
                    // Key fields are set here only for new entities; existing ones keep the values
                    // they were stored with.
                    var newEntity = new NwWorkOrderEntity
                    {
                        Id = _guidGen.Create(),
                        TenantId = x.Unit.TenantId,
                        InstanceId = x.Unit.InstanceId,
                        DeviceUid = x.Unit.DeviceUid,
                        UnitUid = x.Unit.UnitUid,
                        ExternalId = x.Order?.ExternalId                        
                    };
                    _SetWorkOrderFields(newEntity, x);
                    entitiesNew.Add(newEntity);
                    continue;
                }
                else
                {
                    //Update existing
                    var workOrderInDb = searchResult.BufferedItems[0];
                    NwWorkOrderEntity entity = workOrderInDb;
                    _SetWorkOrderFields(entity, x);                    
                    // The update is applied only to the document that was read, selected by its
                    // Id.
                    var respUpdate = await _reThinkDbClient.Db(_sinkConfig.Database)
                        .Table(workOrderTableName)
                        .Filter(new { entity.Id })
                        .Update(entity)
                        .RunWriteAsync(conn);
                    // A null response adds nothing; an update that leaves every field as it was
                    // counts as unchanged and adds zero.
                    totalUpdates += respUpdate?.Replaced ?? 0;
                }
            }

            // The batch insert is skipped when every payload matched an existing document.
            if (entitiesNew?.Count > 0)
            {                
                var respInsert = await _reThinkDbClient.Db(_sinkConfig.Database)
                     .Table(workOrderTableName)
                     .Insert(entitiesNew)
                     .RunWriteAsync(conn);
                totalInserts = respInsert.Inserted;
            }
            
            // Both totals are counts of written documents, so zero changes overall returns false.
            return totalInserts + totalUpdates != default;
        }

        /// <summary>
        /// Copies the order and stock fields of a payload onto an entity, used for both new and
        /// existing work orders. Requires payload.Order and payload.Stock to be non-null, which
        /// PersistWorkOrder checks before calling.
        /// </summary>
        private void _SetWorkOrderFields(NwWorkOrderEntity entity, MesExternalWorkOrderPayload payload)
        {
            entity.OrderNo = payload.Order.OrderNo;
            entity.Description = payload.Order.Description;
            entity.ExternalGroupCode = payload.Order.ExternalGroupCode;
            entity.DisplayName = payload.Order.DisplayName;            
            entity.StartedOnUtc = payload.Order.StartedOnUtc;
            entity.EndedOnUtc = payload.Order.EndedOnUtc;
            entity.StockNo = payload.Stock.StockNo;
            entity.StockExternalId = payload.Stock.StockExternalId;
            // The cycle fields are written only for a valid StockCycle; otherwise an existing
            // entity keeps its stored cycle values and a new one keeps the defaults.
            if (payload.StockCycle?.IsValid == true)
            {
                entity.StockCycle = payload.StockCycle.Duration;
                // Type and DurationType are stored as their Code() results, not as the values
                // themselves.
                entity.StockCycleType = payload.StockCycle.Type.Code();
                entity.StockCycleDurationType = payload.StockCycle.DurationType.Code();
            }            
        }

    }
}
