/*
 * Stores collector output in MongoDB. Configurations are upserted, and numeric, Guid, DateTime and
 * string reading values are inserted into time-series collections. Reading and device alert
 * results are inserted, and work orders are matched by key and then updated or inserted.
 * CreateMongoClient must run first, because it opens the database and caches the existing
 * collection names. Every write then gets its collection through GetOrCreateMongoDbCollection,
 * which creates a missing collection and adds its name to that cache. If no collection can be
 * obtained, the write logs an error and returns false.
 */
using MongoDB.Driver;
using System.Linq.Expressions;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.TimeService;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.Sinks.MongoDbTimeSeries;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.WorkOrder;
using Lorvilio.NightWatch.Data.Entities;

namespace Lorvilio.NightWatch.Data.Services
{
	/// <summary>
	/// Holds one client and database handle per instance, plus the cached collection list that
	/// every publish call reads and extends.
	/// </summary>
	public class MongoDbPublishService
	{
		public bool AttemptedToCreateDbAndTables { get; private set; }

		private readonly MongoDbSinkConfig _sinkConfig;
		private readonly GuidGenerator _guidGen;
		private readonly INightWatchLogger _log;

		/// <summary>
		/// Stays null until CreateMongoClient assigns it; _db and _mongoDbCollectionNameList are
		/// set in the same call.
		/// </summary>
		private MongoClient _mongoDbClient;
		private IMongoDatabase _db;
		/// <summary>
		/// The credential is authenticated against this database, not against the data database
		/// named in the sink config.
		/// </summary>
		private const string _mongoAdminDbName = "admin";

		/// <summary>
		/// NwDataNumericEntity => NwDataNumeric
		/// </summary>
		private readonly string numericTableName;

		/// <summary>
		/// NwDataStringEntity => NwDataString
		/// </summary>
		private readonly string stringTableName;

		/// <summary>
		/// NwDataGuidEntity => NwDataGuid
		/// </summary>
		private readonly string guidTableName;

		/// <summary>
		/// NwDataDateTimeEntity => NwDataDateTime
		/// </summary>
		private readonly string datetimeTableName;


		/// <summary>
		/// NwWorkOrderEntity => NwWorkOrder
		/// </summary>
		private readonly string workOrderTableName;

		/// <summary>
		/// DataCollectorConfig
		/// </summary>
		private readonly string dataCollectorConfigTableName;

		/// <summary>
		/// ReadingAlertStatusResult
		/// </summary>
		private readonly string readingAlertTableName;

		/// <summary>
		/// DeviceAlertStatusResult
		/// </summary>
		private readonly string deviceAlertTableName;

		/// <summary>
		/// Loaded once in CreateMongoClient and only appended to after that, so CollectionExists
		/// never sees collections created or dropped on the server later, except in the race
		/// handled inside GetOrCreateMongoDbCollection.
		/// </summary>
		List<string> _mongoDbCollectionNameList;

		/// <summary>
		/// Fixes every collection name up front, so each publish method always writes to the same
		/// collection.
		/// </summary>
		public MongoDbPublishService(MongoDbSinkConfig sinkConfig, INightWatchLogger? logger = null)
		{
			// NwDataNumericEntity => NwDataNumeric
			this.numericTableName = nameof(NwDataNumericEntity).Replace("Entity", "");

			// NwDataStringEntity => NwDataString
			this.stringTableName = nameof(NwDataStringEntity).Replace("Entity", "");

			// NwDataGuidEntity => NwDataGuid
			this.guidTableName = nameof(NwDataGuidEntity).Replace("Entity", "");

			// NwDataDateTimeEntity => NwDataDateTime
			this.datetimeTableName = nameof(NwDataDateTimeEntity).Replace("Entity", "");

			// NwWorkOrderEntity => NwWorkOrder
			workOrderTableName = nameof(NwWorkOrderEntity).Replace("Entity", "");
			// These three names keep the full type name because they contain no "Entity" suffix to
			// strip.
			dataCollectorConfigTableName = nameof(DataCollectorConfig);
			readingAlertTableName = nameof(ReadingAlertStatusResult);
			deviceAlertTableName = nameof(DeviceAlertStatusResult);

			this._sinkConfig = sinkConfig;
			// The generator is used only to give newly inserted work orders their Id.
			this._guidGen = new GuidGenerator(SequentialGuidType.PostgreOrMySql);
			// MongoDB.Driver 3 serializes no Guid until a representation is chosen.
			MongoDB.Bson.Serialization.BsonSerializer.TryRegisterSerializer(new MongoDB.Bson.Serialization.Serializers.GuidSerializer(MongoDB.Bson.GuidRepresentation.Standard));
			// Without a logger, messages go to a no-op instance, so the logging calls below never
			// need a null check.
			this._log = (logger ?? NullNightWatchLogger.Instance).ForContext(GetType());
		}

		/// <summary>
		/// Call this before any publish or save method. Until then _db and the name cache are null,
		/// so CollectionExists throws and GetOrCreateMongoDbCollection turns that into a logged
		/// (null, false).
		/// </summary>
		public void CreateMongoClient()
		{
			var credential = MongoCredential.CreateCredential(_mongoAdminDbName, _sinkConfig.UserName, _sinkConfig.Password);
			var mongoClientSettings = new MongoClientSettings
			{
				Scheme = MongoDB.Driver.Core.Configuration.ConnectionStringScheme.MongoDB,
				Server = new MongoServerAddress(_sinkConfig.Host, _sinkConfig.Port),
				Credential = credential,
			};

			this._mongoDbClient = new MongoClient(mongoClientSettings);

			this._db = _mongoDbClient.GetDatabase(_sinkConfig.Database);
			// The list is read synchronously, and it is the first call that reaches the server.
			// Connection or authentication failures therefore surface here as exceptions to the
			// caller, not inside the publish methods.
			this._mongoDbCollectionNameList = _db.ListCollectionNames().ToListAsync().GetAwaiter().GetResult();
		}

		/// <summary>
		/// Checks only the cached list, with no server round trip.
		/// </summary>
		bool CollectionExists(string collectionName)
		{
			return _mongoDbCollectionNameList.Contains(collectionName);
		}


		/// <summary>
		/// Returns a collection handle with ok true, or (null, false) after logging any exception.
		/// Callers test both parts of the tuple before writing.
		/// </summary>
		public (IMongoCollection<T> collection, bool ok) GetOrCreateMongoDbCollection<T>(string collectionName, bool isTimeSeries = false)
		{
			try
			{
				if (!CollectionExists(collectionName))
				{
					CreateCollectionOptions? createCollectionOptions = null;

					// The time-series layout uses "Time" as the time field and "MetaData" as the
					// meta field, matching the Time and MetaData properties the
					// Publish*ValuesAsync methods fill. These options apply only when the
					// collection is created here; an existing collection is used as it is.
					if (isTimeSeries)
					{
						createCollectionOptions = new CreateCollectionOptions
						{
							TimeSeriesOptions = new TimeSeriesOptions("Time", "MetaData", TimeSeriesGranularity.Seconds),
						};
					}

					// If the create command fails, the name list is read again from the server.
					// The error is swallowed only when the collection now exists, which covers
					// another process creating it after this instance loaded its cache.
					try
					{
						this._db.CreateCollection(
								collectionName,
								createCollectionOptions
						);
					}
					catch (MongoCommandException)
					{
						// Another instance may have created the collection since startup.
						if (!this._db.ListCollectionNames().ToListAsync().GetAwaiter().GetResult().Contains(collectionName))
						{
							// A rethrow reaches the outer catch, so the caller gets (null, false)
							// and a logged error, not an exception.
							throw;
						}
					}
					// Caching the name means later calls skip the create attempt for this
					// collection.
					this._mongoDbCollectionNameList.Add(collectionName);
				}

				// Getting a collection handle makes no server call; connection errors show up only
				// when the caller writes.
				return (this._db.GetCollection<T>(collectionName), true);

			}
			catch (Exception ex)
			{
				// The log line names the host, port, user and database but not the password.
				_log.Error(ex, $"{nameof(MongoDbPublishService)}: Connection error - Host:{_sinkConfig.Host},Port:{_sinkConfig.Port},User:{_sinkConfig.UserName},DefaultDB:{_sinkConfig.Database}");
				return (null, false);
			}
		}

		/// <summary>
		/// Upserts the whole configuration document, keyed by Uid, TenantId and InstanceId. If
		/// nothing matches, the document is inserted. An unacknowledged write concern makes this
		/// return false. Exceptions from the replace are not caught, so they reach the caller.
		/// </summary>
		public async Task<bool> PublishConfigAsync(DataCollectorConfig config)
		{
			_log.Information("MongoDB Database '" + _sinkConfig.Database + "' publishing configuration");
			var now = NwTimeService.UtcNow;
			var version = config.VersionNo;
			var (collection, ok) = GetOrCreateMongoDbCollection<DataCollectorConfig>(dataCollectorConfigTableName);
			if (collection == null || !ok)
			{
				_log.Error("MongoDB Database '" + _sinkConfig.Database + "' connection is not open");
				return false;
			}
			var options = new ReplaceOptions { IsUpsert = true };
			var replaceRes = await collection.ReplaceOneAsync(
				x => x.Uid == config.Uid && x.TenantId == config.TenantId && x.InstanceId == config.InstanceId,
				config,
				options
			);
			return replaceRes.IsAcknowledged;
		}

		/// <summary>
		/// Runs the four publishers one after another and awaits each before combining the results,
		/// so a false from one does not skip the rest. An exception stops the ones after it.
		/// </summary>
		public async Task<bool> PublishValuesAsync(DataReadingResult data)
		{
			var okNumeric = await PublishNumericValuesAsync(data);
			var okGuid = await PublishGuidValuesAsync(data);
			var okDatetime = await PublishDateTimeValuesAsync(data);
			var okString = await PublishStringValuesAsync(data);

			return okNumeric && okGuid && okDatetime && okString;
		}

		/// <summary>
		/// Inserts one time-series document per numeric value of every reading marked
		/// CanBePublishedToSinks. With DiscardZeroValues on, values 0, 2.5 and 0 give one document,
		/// for 2.5.
		/// </summary>
		public async Task<bool> PublishNumericValuesAsync(DataReadingResult data)
		{
			var now = NwTimeService.UtcNow;
			var discardZeroValues = _sinkConfig.DiscardZeroValues;
			// The query is deferred, so Any, Count and the foreach below each run it again over
			// the readings.
			var data2 =
					from r in data.Readings.FilterNumericReadings().Where(c => c.CanBePublishedToSinks)
					from nv in r.Values.FilterNumericReadingValues()
					where !discardZeroValues || (nv.Value != 0)
					select new {
						r.ReadingDefUid,
						r.ReadingDefinitionExternalId,
						r.ReadingDefinitionName,
						r.ReceivedOnUtc,
						nv.Index,
						nv.CorrelationId,
						nv.Value,
						r.MeasurementUnit,
						r.SourceUtcTimestamp,
						r.ServerUtcTimestamp,
						r.IsExpression,
					};

			// Nothing to write counts as success and returns true before any collection is looked
			// up or created.
			if (!data2.Any())
			{
				_log.Information($"{nameof(MongoDbPublishService)}: No numeric values to publish. {nameof(_sinkConfig.DiscardZeroValues)}={discardZeroValues}, {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");
				return true;
			}

			_log.Information($"{nameof(MongoDbPublishService)}: Will publish {data2.Count()} numeric values. {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");

			List<MongoTimeSeriesNumericData> insertList = new List<MongoTimeSeriesNumericData>();
			foreach (var c in data2)
			{
				// Time comes from ReceivedOnUtc. LocalDataDay uses the batch's TimeZoneOffset, or
				// the machine's current offset when that is null, so the same reading can land on
				// different local days on hosts with different offsets.
				var dataDocument =
					new MongoTimeSeriesNumericData
					{
						Time = c.ReceivedOnUtc.UtcDateTime,
						Value = c.Value,
						MetaData = new MongoTimeSeriesMetaData
						{
							TenantId = data.TenantId,
							InstanceId = data.InstanceId,
							ReadingDefinitionUid = c.ReadingDefUid,
							ExternalId = c.ReadingDefinitionExternalId,
							InsertedOn = now,
							SourceUtcTimestamp = c.SourceUtcTimestamp,
							ServerUtcTimestamp = c.ServerUtcTimestamp,
							LocalDataDay = c.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset),
							Index = c.Index,
							CorrelationId = c.CorrelationId,
							IsExpression = c.IsExpression,
							IsManualEntry = false,
							VersionNo = data.VersionNo,
							IsSimulation = data.IsSimulation,
						},
					};
				insertList.Add(dataDocument);
			}

			// The collection is fetched only after the documents are built, and it is created as
			// time-series on first use.
			var (mongoCollectionNumeric, ok) = GetOrCreateMongoDbCollection<MongoTimeSeriesNumericData>(numericTableName, true);
			if (mongoCollectionNumeric == null || !ok)
			{
				_log.Error("MongoDB Database '" + _sinkConfig.Database + "' connection is not open");
				return false;
			}
			// Insert failures are not caught here; they propagate out of this method and out of
			// PublishValuesAsync.
			await mongoCollectionNumeric.InsertManyAsync(insertList);

			return true;
		}
		
		/// <summary>
		/// Same flow as the numeric publisher, for values of type Guid. With DiscardEmptyGuid on,
		/// Guid.Empty values are dropped before the cast result is stored.
		/// </summary>
		public async Task<bool> PublishGuidValuesAsync(DataReadingResult data)
		{
			var now = NwTimeService.UtcNow;
			var discardEmptyGuid = _sinkConfig.DiscardEmptyGuid;
			var data2 =
					from r in data.Readings.FilterVariantReadings().Where(c => c.CanBePublishedToSinks)
					from nv in r.Values.FilterVariantReadingValues(typeof(Guid))
					where !discardEmptyGuid || ((Guid)nv.Value != Guid.Empty)
					select new {
						data.TenantId,
						data.InstanceId,
						r.ReadingDefUid,
						r.ReadingDefinitionExternalId,
						r.ReadingDefinitionName,
						r.ReceivedOnUtc,
						nv.Index,
						nv.CorrelationId,
						Value = (Guid)nv.Value,
						r.MeasurementUnit,
						r.SourceUtcTimestamp,
						r.ServerUtcTimestamp,
						r.IsExpression,
					};

			if (!data2.Any())
			{
				_log.Information($"{nameof(MongoDbPublishService)}: No guid values to publish. {nameof(_sinkConfig.DiscardEmptyGuid)}={discardEmptyGuid}, {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");
				return true;
			}

			_log.Information($"{nameof(MongoDbPublishService)}: Will publish {data2.Count()} guid values. {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");

			List<MongoTimeSeriesGuidData> insertList = new List<MongoTimeSeriesGuidData>();
			foreach (var c in data2)
			{
				var dataDocument =
					new MongoTimeSeriesGuidData
					{
						Time = c.ReceivedOnUtc.UtcDateTime,
						Value = c.Value,
						MetaData = new MongoTimeSeriesMetaData
						{
							TenantId = data.TenantId,
							InstanceId = data.InstanceId,
							ReadingDefinitionUid = c.ReadingDefUid,
							ExternalId = c.ReadingDefinitionExternalId,
							InsertedOn = now,
							SourceUtcTimestamp = c.SourceUtcTimestamp,
							ServerUtcTimestamp = c.ServerUtcTimestamp,
							LocalDataDay = c.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset),
							Index = c.Index,
							CorrelationId = c.CorrelationId,
							IsExpression = c.IsExpression,
							IsManualEntry = false,
							VersionNo = data.VersionNo,
							IsSimulation = data.IsSimulation,
						},
					};
				insertList.Add(dataDocument);
			}

			// Writes go to the Guid collection, created as time-series on first use.
			var (mongoCollectionNumeric, ok) = GetOrCreateMongoDbCollection<MongoTimeSeriesGuidData>(guidTableName, true);
			if (mongoCollectionNumeric == null || !ok)
			{
				_log.Error("MongoDB Database '" + _sinkConfig.Database + "' connection is not open");
				return false;
			}
			await mongoCollectionNumeric.InsertManyAsync(insertList);

			return true;
		}

		/// <summary>
		/// Same flow for DateTime values. With DiscardMinDateTime on, values equal to
		/// DateTime.MinValue are left out.
		/// </summary>
		public async Task<bool> PublishDateTimeValuesAsync(DataReadingResult data)
		{
			var now = NwTimeService.UtcNow;
			var discardMinDateTime = _sinkConfig.DiscardMinDateTime;
			var data2 =
					from r in data.Readings.FilterVariantReadings().Where(c => c.CanBePublishedToSinks)
					from nv in r.Values.FilterVariantReadingValues(typeof(DateTime))
					where !discardMinDateTime || ((DateTime)nv.Value != DateTime.MinValue)
					select new {
						data.TenantId,
						data.InstanceId,
						r.ReadingDefUid,
						r.ReadingDefinitionExternalId,
						r.ReadingDefinitionName,
						r.ReceivedOnUtc,
						nv.Index,
						nv.CorrelationId,
						Value = (DateTime)nv.Value,
						r.MeasurementUnit,
						r.SourceUtcTimestamp,
						r.ServerUtcTimestamp,
						r.IsExpression,
					};

			if (!data2.Any())
			{
				_log.Information($"{nameof(MongoDbPublishService)}: No datetime values to publish. {nameof(_sinkConfig.DiscardMinDateTime)}={discardMinDateTime}, {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");
				return true;
			}

			_log.Information($"{nameof(MongoDbPublishService)}: Will publish {data2.Count()} datetime values. {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");

			List<MongoTimeSeriesDatetimeData> insertList = new List<MongoTimeSeriesDatetimeData>();
			foreach (var c in data2)
			{
				var dataDocument =
					new MongoTimeSeriesDatetimeData
					{
						Time = c.ReceivedOnUtc.UtcDateTime,
						Value = c.Value,
						MetaData = new MongoTimeSeriesMetaData
						{
							TenantId = data.TenantId,
							InstanceId = data.InstanceId,
							ReadingDefinitionUid = c.ReadingDefUid,
							ExternalId = c.ReadingDefinitionExternalId,
							InsertedOn = now,
							SourceUtcTimestamp = c.SourceUtcTimestamp,
							ServerUtcTimestamp = c.ServerUtcTimestamp,
							LocalDataDay = c.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset),
							Index = c.Index,
							CorrelationId = c.CorrelationId,
							IsExpression = c.IsExpression,
							IsManualEntry = false,
							VersionNo = data.VersionNo,
							IsSimulation = data.IsSimulation,
						},
					};
				insertList.Add(dataDocument);
			}

			var (mongoCollectionDatetime, ok) = GetOrCreateMongoDbCollection<MongoTimeSeriesDatetimeData>(datetimeTableName, true);
			if (mongoCollectionDatetime == null || !ok)
			{
				_log.Error("MongoDB Database '" + _sinkConfig.Database + "' connection is not open");
				return false;
			}
			await mongoCollectionDatetime.InsertManyAsync(insertList);

			return true;
		}
		
		/// <summary>
		/// Same flow for string values. With DiscardEmptyString on, null, empty and whitespace-only
		/// strings such as "  " are dropped; with it off, they are stored as they are.
		/// </summary>
		public async Task<bool> PublishStringValuesAsync(DataReadingResult data)
		{
			var now = NwTimeService.UtcNow;
			var discardEmptyString = _sinkConfig.DiscardEmptyString;
			var data2 =
					from r in data.Readings.FilterVariantReadings().Where(c => c.CanBePublishedToSinks)
					from nv in r.Values.FilterVariantReadingValues(typeof(string))
					where !discardEmptyString || (string.IsNullOrWhiteSpace(nv.Value as string) == false)
					select new {
						data.TenantId,
						data.InstanceId,
						r.ReadingDefUid,
						r.ReadingDefinitionExternalId,
						r.ReadingDefinitionName,
						r.ReceivedOnUtc,
						nv.Index,
						nv.CorrelationId,
						Value = (string)nv.Value,
						r.MeasurementUnit,
						r.SourceUtcTimestamp,
						r.ServerUtcTimestamp,
						r.IsExpression,
					};

			if (!data2.Any())
			{
				_log.Information($"{nameof(MongoDbPublishService)}: No string values to publish. {nameof(_sinkConfig.DiscardEmptyString)}={discardEmptyString}, {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");
				return true;
			}

			_log.Information($"{nameof(MongoDbPublishService)}: Will publish {data2.Count()} string values. {nameof(data.TenantId)}={data.TenantId}. {nameof(data.InstanceId)}={data.InstanceId}");

			List<MongoTimeSeriesStringData> insertList = new List<MongoTimeSeriesStringData>();
			foreach (var c in data2)
			{
				var dataDocument =
					new MongoTimeSeriesStringData
					{
						Time = c.ReceivedOnUtc.UtcDateTime,
						Value = c.Value,
						MetaData = new MongoTimeSeriesMetaData
						{
							TenantId = data.TenantId,
							InstanceId = data.InstanceId,
							ReadingDefinitionUid = c.ReadingDefUid,
							ExternalId = c.ReadingDefinitionExternalId,
							InsertedOn = now,
							SourceUtcTimestamp = c.SourceUtcTimestamp,
							ServerUtcTimestamp = c.ServerUtcTimestamp,
							LocalDataDay = c.ReceivedOnUtc.ToLocalDay(data.TimeZoneOffset ?? DateTimeOffset.Now.Offset),
							Index = c.Index,
							CorrelationId = c.CorrelationId,
							IsExpression = c.IsExpression,
							IsManualEntry = false,
							VersionNo = data.VersionNo,
							IsSimulation = data.IsSimulation,
						},
					};
				insertList.Add(dataDocument);
			}

			var (mongoCollectionString, ok) = GetOrCreateMongoDbCollection<MongoTimeSeriesStringData>(stringTableName, true);
			if (mongoCollectionString == null || !ok)
			{
				_log.Error("MongoDB Database '" + _sinkConfig.Database + "' connection is not open");
				return false;
			}
			await mongoCollectionString.InsertManyAsync(insertList);

			return true;
		}

		/// <summary>
		/// Inserts every alert as its own document, with no deduplication. Unlike the reading
		/// publishers, any exception from the insert is caught, logged and returned as false.
		/// </summary>
		public async Task<bool> SaveReadingAlerts(List<ReadingAlertStatusResultSurrogate> alerts)
		{
			try
			{
				var (mongoCollection, ok) = GetOrCreateMongoDbCollection<ReadingAlertStatusResultSurrogate>(readingAlertTableName);
				if (mongoCollection == null || !ok)
				{
					_log.Error("MongoDB Database '" + _sinkConfig.Database + "' connection is not open");
					return false;
				}
				await mongoCollection.InsertManyAsync(alerts);
				return true;
			}
			catch (Exception ex)
			{
				_log.Error(ex, $"{nameof(MongoDbPublishService)}: SaveReadingAlerts error - Host:{_sinkConfig.Host},Port:{_sinkConfig.Port},User:{_sinkConfig.UserName},DefaultDB:{_sinkConfig.Database}");
				return false;
			}

		}
		/// <summary>
		/// Same as SaveReadingAlerts, but for device alert results in their own collection.
		/// </summary>
		public async Task<bool> SaveDeviceAlerts(List<DeviceAlertStatusResultSurrogate> alerts)
		{
			try
			{
				var (mongoCollection, ok) = GetOrCreateMongoDbCollection<DeviceAlertStatusResultSurrogate>(deviceAlertTableName);
				if (mongoCollection == null || !ok)
				{
					_log.Error("MongoDB Database '" + _sinkConfig.Database + "' connection is not open");
					return false;
				}
				await mongoCollection.InsertManyAsync(alerts);
				return true;
			}
			catch (Exception ex)
			{
				_log.Error(ex, $"{nameof(MongoDbPublishService)}: SaveDeviceAlerts error - Host:{_sinkConfig.Host},Port:{_sinkConfig.Port},User:{_sinkConfig.UserName},DefaultDB:{_sinkConfig.Database}");
				return false;
			}
		}
		/// <summary>
		/// Gets the work order collection before checking the input, so a collection failure
		/// returns false even for an empty list. Payloads without an Order are filtered out, and if
		/// none remain the method returns false, unlike the value publishers, which return true
		/// when there is nothing to write.
		/// </summary>
		public async Task<bool> PersistWorkOrder(List<MesExternalWorkOrderPayload> workOrders)
		{
			var (collection, ok) = GetOrCreateMongoDbCollection<NwWorkOrderEntity>(workOrderTableName);
			if (collection == null || !ok)
			{
				_log.Error("MongoDB Database '" + _sinkConfig.Database + "' connection is not open");
				return false;
			}
			var payloads = workOrders?.Where(x => x.Order != null)?.ToList();
			if (!(payloads?.Count > 0))
			{
				_log.Information($"{nameof(MongoDbPublishService)}: No work orders to persist");
				return false;
			}
			_log.Information($"{nameof(MongoDbPublishService)}: Will persist {payloads.Count} work orders");
			List<NwWorkOrderEntity> workOrderList = new List<NwWorkOrderEntity>();
			foreach (var payload in payloads)
			{
				// Payloads without Stock are skipped without a log entry, and the method still
				// returns true.
				if (payload?.Stock != null)
				{
					var externalId = payload?.Order?.ExternalId ?? "";
					var stockExternalId = payload?.StockExternalId ?? "";
					// Always matches on tenant, instance, device and unit. A blank order
					// ExternalId or StockExternalId turns that condition into true. For example, a
					// payload with ExternalId "" matches the first work order stored for its unit,
					// whatever that order's id.
					var findWorkOrderFilter =
						(Expression<Func<NwWorkOrderEntity, bool>>)(
							x => x.TenantId == payload.Unit.TenantId &&
							x.InstanceId == payload.Unit.InstanceId &&
							x.DeviceUid == payload.Unit.DeviceUid &&
							x.UnitUid == payload.Unit.UnitUid &&
							(string.IsNullOrWhiteSpace(externalId) ? true : x.ExternalId == externalId) &&
							(string.IsNullOrWhiteSpace(stockExternalId) ? true : x.StockExternalId == stockExternalId)
						);
					// Only the first match is used. Inserts are queued until the end of the loop,
					// so two payloads with the same key in one call both miss here and both get
					// inserted.
					var res = await collection.Find(findWorkOrderFilter).FirstOrDefaultAsync();
					if (res == null)
					{
						// New entities take the key fields from payload.Unit and get a sequential
						// Guid Id. The order and stock fields are filled in by
						// _SetWorkOrderFields.
						var insertEntity = new NwWorkOrderEntity
						{
							Id = _guidGen.Create(),
							TenantId = payload.Unit.TenantId,
							InstanceId = payload.Unit.InstanceId,
							DeviceUid = payload.Unit.DeviceUid,
							UnitUid = payload.Unit.UnitUid,
							ExternalId = payload.Order?.ExternalId,
						};
						_SetWorkOrderFields(insertEntity, payload);

						workOrderList.Add(insertEntity);
					}
					else
					{
						var updateEntity = res;
						_SetWorkOrderFields(updateEntity, payload);

						// Replaces using the same filter, so the document replaced is one matching
						// that filter, with the values copied in just above.
						await collection.ReplaceOneAsync(findWorkOrderFilter, updateEntity);
					}
				}
			}

			// All new work orders go in one batch insert. Nothing is inserted when every payload
			// matched an existing document or was skipped.
			if (workOrderList?.Count > 0)
			{
				await collection.InsertManyAsync(workOrderList);
			}
			return true;
		}
		/// <summary>
		/// Needs payload.Order and payload.Stock to be non-null, which PersistWorkOrder ensures
		/// before calling. The stock cycle fields are written only when the cycle is valid;
		/// otherwise an updated entity keeps its stored cycle values.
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
			if (payload.StockCycle?.IsValid == true)
			{
				entity.StockCycle = payload.StockCycle.Duration;
				entity.StockCycleType = payload.StockCycle.Type.Code();
				entity.StockCycleDurationType = payload.StockCycle.DurationType.Code();
			}
		}
	}
}
