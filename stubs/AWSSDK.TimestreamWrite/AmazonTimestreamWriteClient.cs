// Stand-in for the unserved AWSSDK.TimestreamWrite package: only the calls TimeStreamDbPublishService makes.
// There is no Timestream service here; AmazonTimestreamWriteConfig.ServiceURL names a local folder (a path or a
// file:// URL; empty means <temp>/timestream-standin), and each database is a sub-folder of it holding one JSON
// file per table (<folder>/<database>/<table>.json, a JSON array of the written records).
using System.Text.Json;
using Amazon;
using Amazon.Runtime;
using Amazon.TimestreamWrite.Model;

namespace Amazon.TimestreamWrite
{
    public class AmazonTimestreamWriteConfig
    {
        public RegionEndpoint RegionEndpoint { get; set; }

        public TimeSpan? Timeout { get; set; }

        public int MaxErrorRetry { get; set; }

        public string ServiceURL { get; set; }
    }

    public class AmazonTimestreamWriteClient
    {
        private static readonly object FileLock = new object();
        private readonly string _folder;

        /// <summary>
        /// Credentials, region, timeout and retry count are ignored here. The real client uses them
        /// to reach the service and sign requests to it.
        /// </summary>
        public AmazonTimestreamWriteClient(string awsAccessKeyId, string awsSecretAccessKey, AmazonTimestreamWriteConfig config)
        {
            var url = config.ServiceURL;
            _folder = string.IsNullOrWhiteSpace(url) ? Path.Combine(Path.GetTempPath(), "timestream-standin")
                : Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.IsFile ? uri.LocalPath : url;
        }

        public Task<ListDatabasesResponse> ListDatabasesAsync(ListDatabasesRequest request)
        {
            var names = Directory.Exists(_folder) ? Directory.GetDirectories(_folder).Select(Path.GetFileName) : Enumerable.Empty<string>();
            return Task.FromResult(new ListDatabasesResponse { Databases = names.Select(n => new Database { DatabaseName = n }).ToList() });
        }

        public Task CreateDatabaseAsync(CreateDatabaseRequest request)
        {
            var dir = Path.Combine(_folder, request.DatabaseName);
            if (Directory.Exists(dir))
                throw new ConflictException($"Database {request.DatabaseName} already exists.");
            Directory.CreateDirectory(dir);
            return Task.CompletedTask;
        }

        public Task<ListTablesResponse> ListTablesAsync(ListTablesRequest request)
        {
            var names = Directory.GetFiles(Path.Combine(_folder, request.DatabaseName), "*.json").Select(Path.GetFileNameWithoutExtension);
            return Task.FromResult(new ListTablesResponse { Tables = names.Select(n => new Table { TableName = n }).ToList() });
        }

        public Task CreateTableAsync(CreateTableRequest request)
        {
            var file = TableFile(request.DatabaseName, request.TableName);
            if (File.Exists(file))
                throw new ConflictException($"Table {request.TableName} already exists.");
            File.WriteAllText(file, "[]");
            return Task.CompletedTask;
        }

        /// <summary>
        /// This only checks that the table exists. The real call changes retention settings, and a
        /// missing table there gives ResourceNotFoundException, not InvalidOperationException.
        /// </summary>
        public Task UpdateTableAsync(UpdateTableRequest request)
        {
            if (!File.Exists(TableFile(request.DatabaseName, request.TableName)))
                throw new InvalidOperationException($"Table {request.DatabaseName}.{request.TableName} does not exist.");
            return Task.CompletedTask;
        }

        /// <summary>Appends the records to the table's file; the constant classes are written as their values.</summary>
        public Task WriteRecordsAsync(WriteRecordsRequest request)
        {
            lock (FileLock)
            {
                var file = TableFile(request.DatabaseName, request.TableName);
                if (!File.Exists(file))
                    throw new InvalidOperationException($"Table {request.DatabaseName}.{request.TableName} does not exist.");
                var rows = JsonSerializer.Deserialize<List<JsonElement>>(File.ReadAllText(file));
                rows.AddRange(request.Records.Select(r => JsonSerializer.SerializeToElement(new
                {
                    r.Time, TimeUnit = r.TimeUnit?.Value, r.MeasureName, r.MeasureValue,
                    MeasureValueType = r.MeasureValueType?.Value, r.Dimensions
                })));
                File.WriteAllText(file, JsonSerializer.Serialize(rows));
            }
            return Task.CompletedTask;
        }

        private string TableFile(string database, string table) => Path.Combine(_folder, database, table + ".json");
    }

    public class TimeUnit : ConstantClass
    {
        public static readonly TimeUnit MILLISECONDS = new TimeUnit("MILLISECONDS");

        public TimeUnit(string value) : base(value) { }
    }

    public class MeasureValueType : ConstantClass
    {
        public static readonly MeasureValueType DOUBLE = new MeasureValueType("DOUBLE");
        public static readonly MeasureValueType VARCHAR = new MeasureValueType("VARCHAR");
        public static readonly MeasureValueType TIMESTAMP = new MeasureValueType("TIMESTAMP");

        public MeasureValueType(string value) : base(value) { }
    }
}
