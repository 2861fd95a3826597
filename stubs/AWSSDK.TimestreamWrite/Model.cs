// Stand-in for the unserved AWSSDK.TimestreamWrite package: request, response and error types (see AmazonTimestreamWriteClient.cs).
namespace Amazon.TimestreamWrite.Model
{
    public class ListDatabasesRequest
    {
        public string NextToken { get; set; }
    }

    public class ListDatabasesResponse
    {
        public List<Database> Databases { get; set; }

        public string NextToken { get; set; }
    }

    public class Database
    {
        public string DatabaseName { get; set; }
    }

    public class CreateDatabaseRequest
    {
        public string DatabaseName { get; set; }
    }

    public class ListTablesRequest
    {
        public string DatabaseName { get; set; }

        public string NextToken { get; set; }
    }

    public class ListTablesResponse
    {
        public List<Table> Tables { get; set; }

        public string NextToken { get; set; }
    }

    public class Table
    {
        public string TableName { get; set; }
    }

    public class RetentionProperties
    {
        public long MagneticStoreRetentionPeriodInDays { get; set; }

        public long MemoryStoreRetentionPeriodInHours { get; set; }
    }

    public class CreateTableRequest
    {
        public string DatabaseName { get; set; }

        public string TableName { get; set; }

        public RetentionProperties RetentionProperties { get; set; }
    }

    public class UpdateTableRequest
    {
        public string DatabaseName { get; set; }

        public string TableName { get; set; }

        public RetentionProperties RetentionProperties { get; set; }
    }

    public class WriteRecordsRequest
    {
        public string DatabaseName { get; set; }

        public string TableName { get; set; }

        public List<Record> Records { get; set; }
    }

    public class Record
    {
        public string Time { get; set; }

        public TimeUnit TimeUnit { get; set; }

        public string MeasureName { get; set; }

        public string MeasureValue { get; set; }

        public MeasureValueType MeasureValueType { get; set; }

        public List<Dimension> Dimensions { get; set; }
    }

    public class Dimension
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// This stub derives it straight from Exception, as it does RejectedRecordsException, unlike
    /// the AWS SDK, where both derive from AmazonTimestreamWriteException, an
    /// AmazonServiceException, so catch blocks for those base types miss them here.
    /// </summary>
    public class ConflictException : Exception
    {
        public ConflictException(string message) : base(message) { }
    }

    /// <summary>Declared because callers catch it; the stand-in rejects no records.</summary>
    public class RejectedRecordsException : Exception
    {
        public List<RejectedRecord> RejectedRecords { get; set; }
    }

    public class RejectedRecord
    {
        public int RecordIndex { get; set; }

        public string Reason { get; set; }

        public long? ExistingVersion { get; set; }
    }
}
