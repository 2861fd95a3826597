using System;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.DataCollector.Commons
{
    /// <summary>
    /// One value a collector got from its source for a reading definition, before scaling and
    /// conversion. Value is a scalar or an array (any IList but a string), whose items get their
    /// position as Index; a scalar may carry the array position it stands for in Index.
    /// </summary>
    public class RawDataItem
    {
        public Unit Unit { get; set; }
        public ReadingDefinition ReadingDef { get; set; }
        public object Value { get; set; }
        public int? Index { get; set; }
        /// <summary>
        /// Null means the time the reading is built.
        /// </summary>
        public DateTimeOffset? ReceivedOnUtc { get; set; }
        public DateTimeOffset? SourceUtcTimestamp { get; set; }
        public DateTimeOffset? ServerUtcTimestamp { get; set; }
        public object ExtraTags { get; set; }
    }
}
