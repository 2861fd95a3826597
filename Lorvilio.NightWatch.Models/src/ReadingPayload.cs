using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Mes;

using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// A payload for one reading that carries identity, definition and timing data alongside the
    /// value. Its local-time properties are read-only and are still written out as JSON properties.
    /// </summary>
    public class ReadingPayload
    {
        /// <summary>
        /// The protocol version is taken at construction; Version stays init-only, so an object
        /// initializer can still replace it.
        /// </summary>
        public ReadingPayload(string version)
        {
            Version = version;
        }

        /// <summary>
        /// The TenanId for whom this reading belongs. 
        /// </summary>
        public Guid TenantId { get; init; }

        /// <summary>
        /// The machine / device instance uid
        /// </summary>
        public Guid InstanceId { get; init; }

        /// <summary>
        /// The machine uid
        /// </summary>
        public Guid DeviceUid { get; init; }

        /// <summary>
        /// The unit uid (as shop floor)
        /// </summary>
        public Guid UnitUid { get; init; }

        /// <summary>
        /// The unit name for this reading
        /// </summary>
        public string UnitName { get; init; }

        /// <summary>
        /// The unit external id for this reading
        /// </summary>
        public string UnitExternalId { get; init; }

        /// <summary>
        /// The reading def uid
        /// </summary>
        public Guid ReadingDefUid { get; init; }

        /// <summary>
        /// The reading def name for this reading
        /// </summary>
        public string ReadingDefName { get; init; }

        /// <summary>
        /// The reading def display text for this reading
        /// </summary>
        public string ReadingDefDisplayText { get; init; }

        /// <summary>
        /// The reading external id for this reading
        /// </summary>
        public string ReadingDefExternalId { get; init; }

        /// <summary>
        /// Starts as an empty instance rather than null, so code reading it may skip a null check
        /// unless an initializer assigns null.
        /// </summary>
        public ReadingDefinitionExtraProps ReadingDefExtraProps
        {
            get; init;

        } = new ReadingDefinitionExtraProps();
        /// <summary>
        /// The utc timestamp when this reading was received server-side
        /// </summary>
        public DateTimeOffset ReceivedOnUtc { get; set; }

        /// <summary>
        /// The local timestamp when this reading was received server-side
        /// </summary>
        public DateTimeOffset ReceivedOnLocal => ReceivedOnUtc.ToLocalTime();

        /// <summary>
        /// The utc timestamp of the person / device when this reading was recorded
        /// </summary>
        public DateTimeOffset? SourceUtcTimestamp { get; init; }

        /// <summary>
        /// The utc timestamp of the server when this reading was received
        /// </summary>
        public DateTimeOffset? ServerUtcTimestamp { get; init; }

        /// <summary>
        /// The value for this reading
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// The type of the value for this reading
        /// </summary>
        public string ValueType { get; init; }

        /// <summary>
        /// The index for this reading as in the order 
        /// </summary>
        public int? Index { get; init; }

        /// <summary>
        /// Correlation id for this reading. Correlation enty to build notification, dashboard entries
        /// </summary>
        public long? CorrelationId { get; init; }

        /// <summary>
        /// The measurement unit for this reading if any
        /// </summary>
        public string MeasurementUnit { get; init; }

        /// <summary>
        /// Whether the reading is evaled from an expression or not
        /// </summary>
        public bool? IsExpression { get; init; }

        /// <summary>
        /// The device external group code associated to this reading
        /// </summary>
        public string DeviceExternalGroupCode { get; init; }

        /// <summary>
        /// The unit external group code associated to this reading
        /// </summary>
        public string UnitExternalGroupCode { get; init; }

        /// <summary>
        /// The reading def external group code associated to this reading
        /// </summary>
        public string ReadingDefExternalGroupCode { get; init; }

        /// <summary>
        /// The timezone offset for this reading
        /// </summary>
        public TimeSpan? TimeZoneOffset { get; init; }

        /// <summary>
        /// A separate receive time from ReceivedOnUtc and ServerUtcTimestamp; this one is init-only
        /// while ReceivedOnUtc can still be set after construction.
        /// </summary>
        public DateTimeOffset ReceivedOnSystemTimeUtc { get; init; }
        /// <summary>
        /// Local view of ReceivedOnSystemTimeUtc, computed each time it is read, so it follows the
        /// host's time zone and not TimeZoneOffset; the underlying instant stays the same.
        /// </summary>
        public DateTimeOffset ReceivedOnSystemTimeLocal => ReceivedOnSystemTimeUtc.ToLocalTime();


        /// <summary>
        /// Left out of the JSON only when null, so a reading that never set it omits the property,
        /// while an explicit false is still written.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public bool? UndefinedStoppagesDisabled { get; init; }
        /// <summary>
        /// Version of the prototol as in which the reading was sent
        /// </summary>
        public string Version { get; init; }

        public MesDeviceModelHierarchy DeviceModel { get; init; }

        /// <summary>
        /// Typed as object, so the serializer writes whatever runtime value is assigned; null is
        /// written as null because no ignore condition applies here.
        /// </summary>
        public object ExtraTags { get; init; }
        public bool IsSimulation { get; init; }
    }
}
