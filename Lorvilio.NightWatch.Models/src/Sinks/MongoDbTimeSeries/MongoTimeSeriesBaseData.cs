/*
 * Shapes time-series records: each concrete class fixes the Value type (string, Guid, double or
 * DateTime) of a generic record that pairs a timestamp, a metadata object and the value.
 * MongoTimeSeriesMetaData carries identifiers, timestamps, a local day and flags; most are
 * nullable so that absent data stays unset.
 */
using System;

namespace Lorvilio.NightWatch.Models.Sinks.MongoDbTimeSeries
{
    public class MongoTimeSeriesStringData: MongoTimeSeriesBaseData<string>
    {
        
    }
    public class MongoTimeSeriesGuidData: MongoTimeSeriesBaseData<Guid>
    {
        
    }
    
    public class MongoTimeSeriesNumericData: MongoTimeSeriesBaseData<double>
    {
        
    }
    public class MongoTimeSeriesDatetimeData: MongoTimeSeriesBaseData<DateTime>
    {
    }

    public  abstract class MongoTimeSeriesBaseData<T>
    {
        public DateTime Time { get; set; }
        public MongoTimeSeriesMetaData MetaData { get; set; }
        public T Value { get; set; }
    }

    public class MongoTimeSeriesMetaData
    {
        public Guid? TenantId { get; set; }
        public Guid? InstanceId { get; set; }
        public Guid ReadingDefinitionUid { get; set; }
        public string ExternalId { get; set; }

        public DateTimeOffset InsertedOn { get; set; }
        public DateTimeOffset? SourceUtcTimestamp { get; set; }
        public DateTimeOffset? ServerUtcTimestamp { get; set; }

        public int? Index { get; set; }
        public long? CorrelationId { get; set; }
        public bool? IsExpression { get; set; }
        public int? VersionNo { get; set; }
        /// <summary>
        /// Unlike the other nullable flags, IsManualEntry starts as false rather than null.
        /// </summary>
        public bool? IsManualEntry { get; set; } = false;
        public bool? IsSimulation { get; set; }
        public DateOnly LocalDataDay { get; set; }

    }
}
