/*
 * Writes NightWatch reading values and alert statuses into Amazon Timestream through the AWS SDK
 * write client. The constructor builds one client from the sink configuration.
 * ConfigureTimeStreamDbAndCreateClient creates the configured database and the six tables named in
 * NwTimeStreamTables when they are missing, so on a fresh database it runs before any write.
 * PublishValuesAsync splits a DataReadingResult into numeric, Guid, DateTime and string values;
 * each kind becomes records with a shared set of dimensions and goes to its own table.
 * SaveReadingAlerts and SaveDeviceAlerts do the same for alert lists. Every write goes through
 * WriteRecords, which turns service errors into a false result, so callers see success as a bool
 * rather than an exception.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.TimestreamWrite;
using Amazon.TimestreamWrite.Model;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Data.Entities;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.TimeService;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Threading.Tasks;
using Dimension = Amazon.TimestreamWrite.Model.Dimension;
using TimeUnit = Amazon.TimestreamWrite.TimeUnit;

namespace Lorvilio.NightWatch.Data.Services
{
    /// <summary>
    /// Holds one write client, the sink configuration and a logger tagged with this type; every
    /// request targets _sinkConfig.Database.
    /// </summary>
    public class TimeStreamDbPublishService
    {
        /// <summary>
        /// Created once in the constructor with the configured keys and shared by every request
        /// this instance makes.
        /// </summary>
        private readonly AmazonTimestreamWriteClient _client;

        /// <summary>
        /// Supplies region, service URL, credentials, database name, retention periods, the
        /// UsingLocalStack flag and the Discard* filters used by the publish methods.
        /// </summary>
        private readonly TimeStreamDbSinkConfig _sinkConfig;
        private readonly GuidGenerator _guidGen;
        private readonly INightWatchLogger _log;
        public bool AttemptedToCreateDbAndTables { get; private set; }

        /// <summary>
        /// Resolves a region name to the matching public static RegionEndpoint field by reflection,
        /// so the name must be the C# field name, matched case-sensitively: "USEast1" resolves to
        /// RegionEndpoint.USEast1, while "us-east-1" finds no field and throws.
        /// </summary>
        private RegionEndpoint GetRegionEndpointByName(string region)
        {
            // Null, empty or whitespace-only names fail here, before any reflection.
            if (string.IsNullOrWhiteSpace(region))
            {
                throw new ApplicationException($"TimeStream region endpoint is not configured");
            }

            // Only public static fields are searched; an unknown name or a property gives null,
            // handled next.
            var fi = typeof(RegionEndpoint).GetField(region,
                BindingFlags.Static | BindingFlags.Public);
            if (fi == null)
            {
                throw new ApplicationException($"TimeStream region endpoint {region} is not valid");
            }
            // The `as` cast turns a matching static field of another type into null, which is
            // rejected below.
            var ep = fi.GetValue(null) as RegionEndpoint;
            if (ep == null)
            {
                throw new ApplicationException($"TimeStream region endpoint is not valid");
            }
            return ep;

        }

        /// <summary>
        /// The client is built inside the constructor, so a bad region name throws
        /// ApplicationException out of construction.
        /// </summary>
        public TimeStreamDbPublishService(TimeStreamDbSinkConfig sinkConfig, INightWatchLogger? logger = null)
        {
            _sinkConfig = sinkConfig;
            _guidGen = new GuidGenerator(SequentialGuidType.PostgreOrMySql);
            // ForContext tags log entries with this type; with no logger passed,
            // NullNightWatchLogger.Instance receives them.
            _log = (logger ?? NullNightWatchLogger.Instance).ForContext(GetType());
            
            // Each request times out after 10 seconds, and the SDK retries a failed request up to
            // 3 times before the exception reaches the catch blocks below.
            var awsOptions = new AmazonTimestreamWriteConfig
            {
                RegionEndpoint = GetRegionEndpointByName(_sinkConfig.Region),
                Timeout = TimeSpan.FromSeconds(10),
                MaxErrorRetry = 3,
                ServiceURL = _sinkConfig.ServiceUrl
            };
            
            // The static access key and secret key from the config authenticate every call.
            _client = new AmazonTimestreamWriteClient(_sinkConfig.AwsAccesKey,
                _sinkConfig.AwsSecretKey, awsOptions);
        }

        /// <summary>
        /// Prepares storage in a fixed order: check the database, create it if absent, list
        /// existing tables, create each missing table, then apply the configured retention. Returns
        /// false as soon as database or table creation fails, and also when listing tables throws,
        /// since the outer catch turns any escaped exception into false.
        /// </summary>
        public async Task<bool> ConfigureTimeStreamDbAndCreateClient()
        {
            try
            {
                // IsDatabaseExist also returns false on a listing error, which leads to a create
                // attempt; CreateDatabase treats ConflictException as success, so an existing
                // database still passes.
                bool databaseExist = await IsDatabaseExist();
                if (!databaseExist)
                {
                    if (!await CreateDatabase())
                        return false;
                }
                // The list is taken once, before any table is created, so tables created in the
                // loop are not listed again.
                var tableList = await ListTablesAndThrowIfError();
                // Tables comes from reflection over NwTimeStreamTables and covers the four reading
                // tables and both alert tables.
                foreach (var tableName in NwTimeStreamTables.Tables)
                {
                    if (!tableList.Contains(tableName))
                    {
                        // New tables start with CreateTable's fixed retention; the update below
                        // replaces it with the configured values.
                        if (!await CreateTable(tableName))
                            return false;
                    }

                    // When UsingLocalStack is true, retention updates are skipped and tables keep
                    // the retention they were created with.
                    if (_sinkConfig.UsingLocalStack == false)
                    {
                        // A failure here is per table: it is logged and the loop goes on, so a
                        // retention error never makes the method return false.
                        try
                        {
                            var updateTableRequest = new UpdateTableRequest
                            {
                                DatabaseName = _sinkConfig.Database,
                                TableName = tableName,
                                RetentionProperties = new RetentionProperties
                                {
                                    MagneticStoreRetentionPeriodInDays = _sinkConfig.MagneticStoreRetentionPeriodInDays,
                                    MemoryStoreRetentionPeriodInHours = _sinkConfig.MemoryStoreRetentionPeriodInHours
                                }
                            };
                            // Runs for every table, existing or just created, so each run
                            // reapplies the configured retention.
                            await _client.UpdateTableAsync(updateTableRequest);
                        }
                        catch (Exception e)
                        {
                            _log.Error(e,
                                $"ConfigureTimeStreamDbAndCreateClient UpdateTable error for {tableName}");
                        }

                    }
                }

                // Reached only when the database and every table either existed or were just
                // created.
                return true;
            }
            catch (Exception e)
            {
                _log.Error(e, $"ConfigureTimeStreamDbAndCreateClient error");
                return false;
            }
        }

        /// <summary>
        /// Pages through ListDatabases until the name is found or NextToken is null; the match is
        /// an ordinal, case-sensitive string Equals on the configured database name.
        /// </summary>
        private async Task<bool> IsDatabaseExist()
        {
            try
            {

                _log.Information("Listing TimeStream Databases");
                var listDatabasesRequest = new ListDatabasesRequest();
                var o = await _client.ListDatabasesAsync(listDatabasesRequest);

                bool isExist = o.Databases.Any(x => x.DatabaseName.Equals(_sinkConfig.Database));
                if (isExist)
                    return true;
                // A non-null NextToken means another page; the same request object is reused with
                // the token set.
                var nextToken = o.NextToken;
                while (nextToken != null)
                {
                    listDatabasesRequest.NextToken = nextToken;
                    o = await _client.ListDatabasesAsync(listDatabasesRequest);
                    isExist = o.Databases.Any(x => x.DatabaseName.Equals(_sinkConfig.Database));
                    if (isExist)
                        return true;
                    nextToken = o.NextToken;

                }

                // Every page was checked without a match.
                return false;
            }
            catch (Exception e)
            {
                // A listing failure is logged and reported as not found rather than thrown.
                _log.Error(e, $"{GetType().Name} - TimeStream list database failed");
                return false;
            }
        }

        /// <summary>
        /// Creates the configured database. ConflictException means the database already exists and
        /// counts as success; any other error returns false.
        /// </summary>
        private async Task<bool> CreateDatabase()
        {
            try
            {

                _log.Information("Creating TimeStream Database");
                var o = new CreateDatabaseRequest
                {
                    DatabaseName = _sinkConfig.Database
                };
                await _client.CreateDatabaseAsync(o);
                _log.Information($"TimeStream database {_sinkConfig.Database} created");
                return true;
            }
            catch (ConflictException)
            {
                _log.Warning($"{GetType().Name} - TimeStream database already exist");
                return true;
            }
            catch (Exception e)
            {
                _log.Error(e, $"{GetType().Name} - TimeStream create database failed");
                return false;
            }
        }

        /// <summary>
        /// Collects every table name in the database across all pages. Unlike the other helpers it
        /// logs and rethrows, so the caller's catch decides the outcome.
        /// </summary>
        private async Task<List<string>> ListTablesAndThrowIfError()
        {
            try
            {
                _log.Information("Listing TimeStream tables");
                var tableList = new List<string>();
                var listTablesRequest = new ListTablesRequest
                {
                    DatabaseName = _sinkConfig.Database
                };
                var o = await _client.ListTablesAsync(listTablesRequest);
                tableList.AddRange(o.Tables.Select(x => x.TableName));
                var nextToken = o.NextToken;
                while (nextToken != null)
                {
                    listTablesRequest.NextToken = nextToken;
                    o = await _client.ListTablesAsync(listTablesRequest);
                    // The token is read before the names are added, but the loop test runs only
                    // after both steps, so the last page's tables are still added.
                    nextToken = o.NextToken;
                    tableList.AddRange(o.Tables.Select(x => x.TableName));
                }

                return tableList;
            }
            catch (Exception e)
            {
                _log.Error(e, $"{GetType().Name} - TimeStream list tables failed");
                // `throw;` keeps the original stack trace for the caller's log entry.
                throw;
            }
        }

        /// <summary>
        /// Creates one table with 10 days of magnetic and 10 hours of memory retention.
        /// ConflictException (the table exists) counts as success, and any other error returns
        /// false.
        /// </summary>
        private async Task<bool> CreateTable(string tableName)
        {
            try
            {
                _log.Information("Creating TimeStream table");
                var o = new CreateTableRequest
                {
                    DatabaseName = _sinkConfig.Database,
                    TableName = tableName,
                    RetentionProperties = new RetentionProperties
                    {
                        MagneticStoreRetentionPeriodInDays = 10,
                        MemoryStoreRetentionPeriodInHours = 10
                    }
                };

                await _client.CreateTableAsync(o);
                _log.Information($"TimeStream table {tableName} created");
                return true;
            }
            catch (ConflictException)
            {
                _log.Warning($"{GetType().Name} - TimeStream table already exists");
                return true;
            }
            catch (Exception e)
            {
                _log.Error(e, $"{GetType().Name} - TimeStream create table failed");
                return false;
            }
        }

        /// <summary>
        /// Sends all given records in one WriteRecords request to the configured database.
        /// RejectedRecordsException gets per-record logging, and every failure returns false
        /// instead of throwing.
        /// </summary>
        private async Task<bool> WriteRecords(string tableName, List<Amazon.TimestreamWrite.Model.Record> records)
        {
            try
            {
                var o = new WriteRecordsRequest
                {
                    DatabaseName = _sinkConfig.Database,
                    TableName = tableName,
                    Records = records
                };

                await _client.WriteRecordsAsync(o);
                return true;
            }
            catch (RejectedRecordsException e)
            {
                PrintRejectedRecordsException(e);
                return false;
            }
            catch (Exception e)
            {
                _log.Error(e, "TimeStream data write error");
                return false;
            }
        }
        
        /// <summary>
        /// Runs all four typed publishes in sequence. Each call sits left of `&amp;&amp; ok`, so it
        /// still runs after an earlier failure: if numeric returns false and guid, datetime and
        /// string return true, all four run and the result is false.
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
        /// Flattens readings into one record per numeric value, written to the numeric table as
        /// DOUBLE.
        /// </summary>
        public async Task<bool> PublishNumericValuesAsync(DataReadingResult data)
        {
            // Taken once, so every record from this call shares the same InsertedOn dimension.
            var now = NwTimeService.UtcNow;
            bool discardZeroValues = _sinkConfig.DiscardZeroValues;
            // Keeps readings that pass FilterNumericReadings and CanBePublishedToSinks, and pairs
            // each reading with each of its numeric values; a reading with three values yields
            // three pairs.
            var numericReadings =
                from r in data.Readings.FilterNumericReadings()
                where r.CanBePublishedToSinks
                from nv in r.Values.FilterNumericReadingValues()
                select new
                {
                    r,
                    nv
                };

            // With DiscardZeroValues on, values equal to 0 are dropped: values 0, 2.5 and -1 leave
            // 2.5 and -1. With it off, every value passes.
            var vals =
                from c in numericReadings
                where discardZeroValues == false || c.nv.Value != 0
                select new
                {
                    // One flat row per value, combining reading-level fields with the value's own
                    // Index, CorrelationId and Value.
                    Uid = c.r.ReadingDefUid,
                    ExternalId = c.r.ReadingDefinitionExternalId,
                    Name = c.r.ReadingDefinitionName,
                    ReceivedOnUtc = c.r.ReceivedOnUtc,
                    Index = c.nv.Index,
                    CorrelationId = c.nv.CorrelationId,
                    Value = c.nv.Value,
                    MeasurementUnit = c.r.MeasurementUnit,
                    SourceUtcTimestamp = c.r.SourceUtcTimestamp,
                    ServerUtcTimestamp = c.r.ServerUtcTimestamp,
                    IsExpression = c.r.IsExpression
                };
            // Materialised once, so the empty check, the count and the loop all use the same list.
            var numericValues = vals.ToList();
            // Having nothing to send counts as success, so an empty category does not fail
            // PublishValuesAsync.
            if (!numericValues.Any())
            {
                _log.Information(
                    $"{nameof(TimeStreamDbPublishService)}: No numeric values to publish. DiscardZeroValues={discardZeroValues}, TenantId={data.TenantId}. InstanceId={data.InstanceId}");
                return true;
            }

            _log.Information(
                $"{nameof(TimeStreamDbPublishService)}: Will publish {numericValues.Count()} numeric values. TenantId={data.TenantId}. InstanceId={data.InstanceId}");

            var records = new List<Amazon.TimestreamWrite.Model.Record>();
            foreach (var v in numericValues)
            {
                // Time is the reading's ReceivedOnUtc in Unix milliseconds, not the publish time:
                // one second after the epoch becomes "1000". The invariant culture keeps 2.5 as
                // "2.5" on hosts whose culture uses a decimal comma.
                var record = new Amazon.TimestreamWrite.Model.Record
                {
                    Time = v.ReceivedOnUtc.ToUnixTimeMilliseconds().ToString(),
                    TimeUnit = TimeUnit.MILLISECONDS,
                    MeasureValue = v.Value.ToString(CultureInfo.InvariantCulture),
                    MeasureName = v.Name,
                    MeasureValueType = MeasureValueType.DOUBLE
                };
                // Same dimension names and order as the other three publish methods. Optional
                // values become "" when null, and IsManualEntry is always "false" here.
                var dimensions = new List<Dimension>();
                dimensions.Add(new Dimension { Name = "TenantId", Value = data.TenantId.ToString() });
                dimensions.Add(new Dimension { Name = "InstanceId", Value = data.InstanceId.ToString() });
                dimensions.Add(new Dimension { Name = "ReadingDefinitionUid", Value = v.Uid.ToString() });
                dimensions.Add(new Dimension { Name = "ExternalId", Value = v.ExternalId?.ToString() });
                dimensions.Add(new Dimension { Name = "InsertedOn", Value = now.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "SourceUtcTimestamp", Value = v.SourceUtcTimestamp?.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "ServerUtcTimestamp", Value = v.ServerUtcTimestamp?.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "Index", Value = v.Index?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "CorrelationId", Value = v.CorrelationId?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsExpression", Value = v.IsExpression?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsManualEntry", Value = "false" });
                
                // VersionNo and IsSimulation come from the batch, so they are equal across all
                // records of one call.
                dimensions.Add(new Dimension { Name = "VersionNo", Value = data.VersionNo?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsSimulation", Value = data.IsSimulation.ToString() });
                
                // When the batch has no TimeZoneOffset, the host's current UTC offset from
                // DateTimeOffset.Now is passed to ToLocalDay instead.
                dimensions.Add(new Dimension { Name = "LocalDataDay", Value = v.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset).ToString() });

                record.Dimensions = dimensions;
                records.Add(record);
            }


            // All numeric records go out in a single WriteRecords call, and its result is this
            // method's result.
            return await WriteRecords(NwTimeStreamTables.numericTableName, records);
            
        }
        
        /// <summary>
        /// Same flow as the numeric path for variant values selected as Guid, written as VARCHAR to
        /// the guid table.
        /// </summary>
        public async Task<bool> PublishGuidValuesAsync(DataReadingResult data)
        {
            var now = NwTimeService.UtcNow;
            bool discardEmptyGuid = _sinkConfig.DiscardEmptyGuid;
            var variantReadings =
                from r in data.Readings.FilterVariantReadings()
                where r.CanBePublishedToSinks
                from nv in r.Values.FilterVariantReadingValues(typeof(Guid))
                select new
                {
                    r,
                    nv
                };
            // With DiscardEmptyGuid on, values equal to Guid.Empty are dropped; with it off, every
            // Guid passes.
            var vals =
                from c in variantReadings
                where discardEmptyGuid == false || (Guid)c.nv.Value != Guid.Empty
                select new
                {
                    TenantId = data.TenantId,
                    InstanceId = data.InstanceId,
                    Uid = c.r.ReadingDefUid,
                    ExternalId = c.r.ReadingDefinitionExternalId,
                    Name = c.r.ReadingDefinitionName,
                    ReceivedOnUtc = c.r.ReceivedOnUtc,
                    Index = c.nv.Index,
                    CorrelationId = c.nv.CorrelationId,
                    Value = (Guid)c.nv.Value,
                    MeasurementUnit = c.r.MeasurementUnit,
                    SourceUtcTimestamp = c.r.SourceUtcTimestamp,
                    ServerUtcTimestamp = c.r.ServerUtcTimestamp,
                    IsExpression = c.r.IsExpression
                };
            var values = vals.ToList();
            if (!values.Any())
            {
                _log.Information(
                    $"{nameof(TimeStreamDbPublishService)}: No guid values to publish. DiscardEmptyGuid={discardEmptyGuid}, TenantId={data.TenantId}. InstanceId={data.InstanceId}");
                return true;
            }

            _log.Information(
                $"{nameof(TimeStreamDbPublishService)}: Will publish {values.Count()} guid values. TenantId={data.TenantId}. InstanceId={data.InstanceId}");

            var records = new List<Amazon.TimestreamWrite.Model.Record>();
            foreach (var v in values)
            {
                // Guid.ToString() gives the default 36-character hyphenated form.
                var record = new Amazon.TimestreamWrite.Model.Record
                {
                    Time = v.ReceivedOnUtc.ToUnixTimeMilliseconds().ToString(),
                    TimeUnit = TimeUnit.MILLISECONDS,
                    MeasureValue = v.Value.ToString(),
                    MeasureName = v.Name,
                    MeasureValueType = MeasureValueType.VARCHAR
                };
                var dimensions = new List<Dimension>();
                dimensions.Add(new Dimension { Name = "TenantId", Value = data.TenantId.ToString() });
                dimensions.Add(new Dimension { Name = "InstanceId", Value = data.InstanceId.ToString() });
                dimensions.Add(new Dimension { Name = "ReadingDefinitionUid", Value = v.Uid.ToString() });
                dimensions.Add(new Dimension { Name = "ExternalId", Value = v.ExternalId?.ToString() });
                dimensions.Add(new Dimension { Name = "InsertedOn", Value = now.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "SourceUtcTimestamp", Value = v.SourceUtcTimestamp?.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "ServerUtcTimestamp", Value = v.ServerUtcTimestamp?.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "Index", Value = v.Index?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "CorrelationId", Value = v.CorrelationId?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsExpression", Value = v.IsExpression?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsManualEntry", Value = "false" });
                
                dimensions.Add(new Dimension { Name = "VersionNo", Value = data.VersionNo?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsSimulation", Value = data.IsSimulation.ToString() });
                
                dimensions.Add(new Dimension { Name = "LocalDataDay", Value = v.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset).ToString() });

                record.Dimensions = dimensions;
                records.Add(record);
            }


            // One write to the guid table; its bool is returned unchanged.
            return await WriteRecords(NwTimeStreamTables.guidTableName, records);
            
        }
        
        /// <summary>
        /// Same flow for variant values selected as DateTime, written as TIMESTAMP to the datetime
        /// table.
        /// </summary>
        public async Task<bool> PublishDateTimeValuesAsync(DataReadingResult data)
        {
            var now = NwTimeService.UtcNow;
            bool discardMinDateTime = _sinkConfig.DiscardMinDateTime;
            var variantReadings =
                from r in data.Readings.FilterVariantReadings()
                where r.CanBePublishedToSinks
                from nv in r.Values.FilterVariantReadingValues(typeof(DateTime))
                select new
                {
                    r,
                    nv
                };
            // With DiscardMinDateTime on, only values exactly equal to DateTime.MinValue are
            // dropped; every other date passes.
            var vals =
                from c in variantReadings
                where discardMinDateTime == false || (DateTime)c.nv.Value != DateTime.MinValue
                select new
                {
                    TenantId = data.TenantId,
                    InstanceId = data.InstanceId,
                    Uid = c.r.ReadingDefUid,
                    ExternalId = c.r.ReadingDefinitionExternalId,
                    Name = c.r.ReadingDefinitionName,
                    ReceivedOnUtc = c.r.ReceivedOnUtc,
                    Index = c.nv.Index,
                    CorrelationId = c.nv.CorrelationId,
                    Value = (DateTime)c.nv.Value,
                    MeasurementUnit = c.r.MeasurementUnit,
                    SourceUtcTimestamp = c.r.SourceUtcTimestamp,
                    ServerUtcTimestamp = c.r.ServerUtcTimestamp,
                    IsExpression = c.r.IsExpression
                };
            var values = vals.ToList();
            if (!values.Any())
            {
                _log.Information(
                    $"{nameof(TimeStreamDbPublishService)}: No datetime values to publish. DiscardMinDateTime={discardMinDateTime}, TenantId={data.TenantId}. InstanceId={data.InstanceId}");
                return true;
            }

            _log.Information(
                $"{nameof(TimeStreamDbPublishService)}: Will publish {values.Count()} datetime values. TenantId={data.TenantId}. InstanceId={data.InstanceId}");

            var records = new List<Amazon.TimestreamWrite.Model.Record>();
            foreach (var v in values)
            {
                // The measure value is the reading's own DateTime formatted by ToAWSString, while
                // Time still comes from ReceivedOnUtc.
                var record = new Amazon.TimestreamWrite.Model.Record
                {
                    Time = v.ReceivedOnUtc.ToUnixTimeMilliseconds().ToString(),
                    TimeUnit = TimeUnit.MILLISECONDS,
                    MeasureValue = v.Value.ToAWSString(),
                    MeasureName = v.Name,
                    MeasureValueType = MeasureValueType.TIMESTAMP
                };
                var dimensions = new List<Dimension>();
                dimensions.Add(new Dimension { Name = "TenantId", Value = data.TenantId.ToString() });
                dimensions.Add(new Dimension { Name = "InstanceId", Value = data.InstanceId.ToString() });
                dimensions.Add(new Dimension { Name = "ReadingDefinitionUid", Value = v.Uid.ToString() });
                dimensions.Add(new Dimension { Name = "ExternalId", Value = v.ExternalId?.ToString() });
                dimensions.Add(new Dimension { Name = "InsertedOn", Value = now.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "SourceUtcTimestamp", Value = v.SourceUtcTimestamp?.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "ServerUtcTimestamp", Value = v.ServerUtcTimestamp?.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "Index", Value = v.Index?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "CorrelationId", Value = v.CorrelationId?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsExpression", Value = v.IsExpression?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsManualEntry", Value = "false" });

                dimensions.Add(new Dimension { Name = "VersionNo", Value = data.VersionNo?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsSimulation", Value = data.IsSimulation.ToString() });
                
                dimensions.Add(new Dimension { Name = "LocalDataDay", Value = v.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset).ToString() });

                record.Dimensions = dimensions;
                records.Add(record);
            }


            // One write to the datetime table; its bool is returned unchanged.
            return await WriteRecords(NwTimeStreamTables.datetimeTableName, records);
            
        }
        
        /// <summary>
        /// Same flow for variant values selected as string, written as VARCHAR to the string table.
        /// </summary>
        public async Task<bool> PublishStringValuesAsync(DataReadingResult data)
        {
            var now = NwTimeService.UtcNow;
            bool discardEmptyString = _sinkConfig.DiscardEmptyString;
            var variantReadings =
                from r in data.Readings.FilterVariantReadings()
                where r.CanBePublishedToSinks
                from nv in r.Values.FilterVariantReadingValues(typeof(string))
                select new
                {
                    r,
                    nv
                };
            // With DiscardEmptyString on, null, "" and whitespace-only strings such as "  " are
            // dropped; through `as string`, a non-string value also counts as empty.
            var vals =
                from c in variantReadings
                where discardEmptyString == false ||
                      string.IsNullOrWhiteSpace(c.nv.Value as string) == false
                select new
                {
                    TenantId = data.TenantId,
                    InstanceId = data.InstanceId,
                    Uid = c.r.ReadingDefUid,
                    ExternalId = c.r.ReadingDefinitionExternalId,
                    Name = c.r.ReadingDefinitionName,
                    ReceivedOnUtc = c.r.ReceivedOnUtc,
                    Index = c.nv.Index,
                    CorrelationId = c.nv.CorrelationId,
                    Value = (string)c.nv.Value,
                    MeasurementUnit = c.r.MeasurementUnit,
                    SourceUtcTimestamp = c.r.SourceUtcTimestamp,
                    ServerUtcTimestamp = c.r.ServerUtcTimestamp,
                    IsExpression = c.r.IsExpression
                };
            var values = vals.ToList();
            if (!values.Any())
            {
                _log.Information(
                    $"{nameof(TimeStreamDbPublishService)}: No string values to publish. DiscardEmptyString={discardEmptyString}, TenantId={data.TenantId}. InstanceId={data.InstanceId}");
                return true;
            }

            _log.Information(
                $"{nameof(TimeStreamDbPublishService)}: Will publish {values.Count()} string values. TenantId={data.TenantId}. InstanceId={data.InstanceId}");

            var records = new List<Amazon.TimestreamWrite.Model.Record>();
            foreach (var v in values)
            {
                // The string is passed through unchanged as the measure value.
                var record = new Amazon.TimestreamWrite.Model.Record
                {
                    Time = v.ReceivedOnUtc.ToUnixTimeMilliseconds().ToString(),
                    TimeUnit = TimeUnit.MILLISECONDS,
                    MeasureValue = v.Value,
                    MeasureName = v.Name,
                    MeasureValueType = MeasureValueType.VARCHAR
                };
                var dimensions = new List<Dimension>();
                dimensions.Add(new Dimension { Name = "TenantId", Value = data.TenantId.ToString() });
                dimensions.Add(new Dimension { Name = "InstanceId", Value = data.InstanceId.ToString() });
                dimensions.Add(new Dimension { Name = "ReadingDefinitionUid", Value = v.Uid.ToString() });
                dimensions.Add(new Dimension { Name = "ExternalId", Value = v.ExternalId?.ToString() });
                dimensions.Add(new Dimension { Name = "InsertedOn", Value = now.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "SourceUtcTimestamp", Value = v.SourceUtcTimestamp?.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "ServerUtcTimestamp", Value = v.ServerUtcTimestamp?.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "Index", Value = v.Index?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "CorrelationId", Value = v.CorrelationId?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsExpression", Value = v.IsExpression?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsManualEntry", Value = "false" });

                dimensions.Add(new Dimension { Name = "VersionNo", Value = data.VersionNo?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "IsSimulation", Value = data.IsSimulation.ToString() });

                dimensions.Add(new Dimension { Name = "LocalDataDay", Value = v.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset).ToString() });
                
                record.Dimensions = dimensions;
                records.Add(record);
            }


            // One write to the string table; its bool is returned unchanged.
            return await WriteRecords(NwTimeStreamTables.stringTableName, records);
            
        }

    /// <summary>
    /// Maps each reading alert to a DOUBLE record in the reading-alert table, with the alert's
    /// metadata as dimensions. Any exception while building or writing is logged with the service
    /// URL and database, and returns false.
    /// </summary>
    public async Task<bool> SaveReadingAlerts(List<ReadingAlertStatusResultSurrogate> alerts)
    {
        try
        {
            var records = new List<Amazon.TimestreamWrite.Model.Record>();
            foreach (var alert in alerts)
            {
                // Read for each alert, so records in one batch can carry slightly different times;
                // Time is the save time, not when the alert fired.
                var now = NwTimeService.UtcNow;
                // A null LastValue gives the measure value ""; the invariant culture keeps a
                // decimal point whatever the host culture.
                var record = new Amazon.TimestreamWrite.Model.Record
                {
                    Time = now.ToUnixTimeMilliseconds().ToString(),
                    TimeUnit = TimeUnit.MILLISECONDS,
                    MeasureValue = alert.LastValue?.ToString(CultureInfo.InvariantCulture) ?? "",
                    MeasureName = alert.AlertName,
                    MeasureValueType = MeasureValueType.DOUBLE
                };

                // Nullable timestamps and counters become "" when absent; text fields are passed
                // as they are.
                var dimensions = new List<Dimension>();
                dimensions.Add(new Dimension { Name = "TenantId", Value = alert.TenantId.ToString() });
                dimensions.Add(new Dimension { Name = "DeviceUid", Value = alert.DeviceUid.ToString() });
                dimensions.Add(new Dimension { Name = "ParentName", Value = alert.ParentName.ToString() });
                dimensions.Add(new Dimension { Name = "AlertUid", Value = alert.AlertUid.ToString() });
                dimensions.Add(new Dimension { Name = "UnitUid", Value = alert.UnitUid.ToString() });
                dimensions.Add(new Dimension { Name = "AlertReadingDefinitionName", Value = alert.AlertReadingDefinitionName });
                dimensions.Add(new Dimension { Name = "AlertConditionText", Value = alert.AlertConditionText });
                dimensions.Add(new Dimension { Name = "LastValueReceivedOn", Value = alert.LastValueReceivedOn?.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "FirstTriggerOn", Value = alert.FirstTriggerOn?.ToAWSString() ?? "" });
                dimensions.Add(new Dimension { Name = "AlertChartDataPointCount", Value = alert.AlertChartDataPointCount?.ToString() ?? ""});
                dimensions.Add(new Dimension { Name = "AlertEvaluationDurationInSeconds", Value = alert.AlertEvaluationDurationInSeconds?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "AlertTrackDurationInSeconds", Value = alert.AlertTrackDurationInSeconds?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "AlertTriggerWhen", Value = alert.AlertTriggerWhen.ToString() });
                dimensions.Add(new Dimension { Name = "AlertTriggerWhenText", Value = alert.AlertTriggerWhenText });
                dimensions.Add(new Dimension { Name = "IsAlertEndedNotification", Value = alert.IsAlertEndedNotification.ToString() });
                dimensions.Add(new Dimension { Name = "AlertThresholdValue", Value = alert.AlertThresholdValue.ToString() });
                dimensions.Add(new Dimension { Name = "IsSimulation", Value = alert.IsSimulation.ToString() });

                record.Dimensions = dimensions;
                records.Add(record);
            }

            // All alert records go out in one request; a false from WriteRecords is returned as
            // is, without reaching the catch below.
            return await WriteRecords(NwTimeStreamTables.readingAlertTableName, records);
        }
        catch (Exception e)
        {
            _log.Error(e, $"{nameof(TimeStreamDbPublishService)}: SaveReadingAlerts error - ServiceUrl:{_sinkConfig.ServiceUrl},DefaultDB:{_sinkConfig.Database}");
            return false;
        }
    }

    /// <summary>
    /// Same as SaveReadingAlerts for device alerts, but the measure is LastValueReceivedOn as a
    /// TIMESTAMP and fewer dimensions are written.
    /// </summary>
    public async Task<bool> SaveDeviceAlerts(List<DeviceAlertStatusResultSurrogate> alerts)
    {
        try
        {
            var records = new List<Amazon.TimestreamWrite.Model.Record>();
            foreach (var alert in alerts)
            {
                var now = NwTimeService.UtcNow;
                // A missing LastValueReceivedOn gives the measure value "".
                var record = new Amazon.TimestreamWrite.Model.Record
                {
                    Time = now.ToUnixTimeMilliseconds().ToString(),
                    TimeUnit = TimeUnit.MILLISECONDS,
                    MeasureValue = alert.LastValueReceivedOn?.ToAWSString() ?? "",
                    MeasureName = alert.AlertName,
                    MeasureValueType = MeasureValueType.TIMESTAMP
                };

                var dimensions = new List<Dimension>();
                dimensions.Add(new Dimension { Name = "TenantId", Value = alert.TenantId.ToString() });
                dimensions.Add(new Dimension { Name = "DeviceUid", Value = alert.DeviceUid.ToString() });
                dimensions.Add(new Dimension { Name = "ParentName", Value = alert.ParentName.ToString() });
                dimensions.Add(new Dimension { Name = "AlertUid", Value = alert.AlertUid.ToString() });
                dimensions.Add(new Dimension { Name = "AlertConditionText", Value = alert.AlertConditionText });
                dimensions.Add(new Dimension { Name = "AlertEvaluationDurationInSeconds", Value = alert.AlertEvaluationDurationInSeconds?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "AlertTrackDurationInSeconds", Value = alert.AlertTrackDurationInSeconds?.ToString() ?? "" });
                dimensions.Add(new Dimension { Name = "AlertTriggerWhen", Value = alert.AlertTriggerWhen.ToString() });
                dimensions.Add(new Dimension { Name = "AlertTriggerWhenText", Value = alert.AlertTriggerWhenText });
                dimensions.Add(new Dimension { Name = "IsAlertEndedNotification", Value = alert.IsAlertEndedNotification.ToString() });

                record.Dimensions = dimensions;
                records.Add(record);
            }

            return await WriteRecords(NwTimeStreamTables.deviceAlertTableName, records);
        }
        catch (Exception e)
        {
            _log.Error(e, $"{nameof(TimeStreamDbPublishService)}: SaveDeviceAlerts error - ServiceUrl:{_sinkConfig.ServiceUrl},DefaultDB:{_sinkConfig.Database}");
            return false;
        }
    }
    

    /// <summary>
    /// Logs the exception once, then one line per rejected record. Each line holds its RecordIndex
    /// (its position in the submitted Records list) and its reason, and ExistingVersion is logged
    /// too when the service reports one.
    /// </summary>
    private void PrintRejectedRecordsException(RejectedRecordsException e)
        {
            _log.Error(e, "TimeSeries RejectedRecordsException");
            foreach (var r in e.RejectedRecords)
            {
                _log.Error($"TimeSeries RejectedRecordsException details - Record Index {r.RecordIndex} : {r.Reason}");
                long? v = r.ExistingVersion;
                if (v.HasValue)
                {
                    _log.Error($"TimeSeries rejected record existing version: {v}");
                }
            }
        }


    /// <summary>
    /// Table names for this service, plus a cached list of them built by reflection.
    /// </summary>
    private class NwTimeStreamTables
    {
        /// <summary>
        /// Reading tables are entity type names without "Entity": NwDataNumericEntity gives
        /// "NwDataNumeric".
        /// </summary>
        public static readonly string numericTableName =
            nameof(NwDataNumericEntity).Replace("Entity", "");
        public static readonly string stringTableName =
            nameof(NwDataStringEntity).Replace("Entity", "");
        public static readonly string guidTableName =
            nameof(NwDataGuidEntity).Replace("Entity", "");
        public static readonly string datetimeTableName =
            nameof(NwDataDateTimeEntity).Replace("Entity", "");
        /// <summary>
        /// Private, so GetFields() below, which returns only public fields, leaves it out of the
        /// table list.
        /// </summary>
        private static List<string> _tables = new();

        /// <summary>
        /// Alert tables use the result type names unchanged.
        /// </summary>
        public static readonly string readingAlertTableName =
            nameof(ReadingAlertStatusResult);

        public static readonly string deviceAlertTableName =
            nameof(DeviceAlertStatusResult);

        /// <summary>
        /// Returns a new array on each call. The first call fills _tables from the six public
        /// static string fields, and later calls return the cached names.
        /// </summary>
        public static string[] Tables
        {
            get
            {
                if (_tables.Count > 0)
                {
                    return _tables.ToArray();
                }

                var fieldInfos = typeof(NwTimeStreamTables)
                    .GetFields();
                foreach (var fi in fieldInfos)
                {
                    // Static fields are read with a null target; a null value would be added as
                    // "".
                    var fv = fi.GetValue(null)?.ToString() ?? "";
                    _tables.AddIfNotContains(fv);
                }

                return _tables.ToArray();
            }
        }
    }
    }
}
