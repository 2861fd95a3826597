/*
 * Carries a reading to the EasyMes API as a flat object of settable properties, first the
 * reading's own facts and then order, stoppage and stock cycle facts. The work order store fills
 * IsUnitOn, the two order flags and the three stock cycle fields. The test production store posts
 * the mapped reading and sets none of them.
 */
namespace Lorvilio.Mes.DataStore.EasyMesApi
{
    /// <summary>
    /// A reading as the EasyMes API receives it: the ReadingPayload members of the same names (mapped
    /// by MapperProfile) plus the MES facts the stores set after mapping.
    /// </summary>
    public class NwReadingPayload
    {
        public Guid TenantId { get; set; }
        public Guid InstanceId { get; set; }
        public Guid DeviceUid { get; set; }
        public Guid UnitUid { get; set; }
        public string UnitName { get; set; }
        public string UnitExternalId { get; set; }
        public Guid ReadingDefUid { get; set; }
        public string ReadingDefName { get; set; }
        public string ReadingDefDisplayText { get; set; }
        public string ReadingDefExternalId { get; set; }
        public DateTimeOffset ReceivedOnUtc { get; set; }
        public DateTimeOffset ReceivedOnSystemTimeUtc { get; set; }
        /// <summary>
        /// Value is an untyped object and is serialized as whatever it holds.
        /// </summary>
        public object Value { get; set; }
        public string ValueType { get; set; }
        public int? Index { get; set; }
        public string MeasurementUnit { get; set; }
        public string DeviceExternalGroupCode { get; set; }
        public string UnitExternalGroupCode { get; set; }
        public string ReadingDefExternalGroupCode { get; set; }
        public bool IsSimulation { get; set; }

        /// <summary>
        /// IsUnitOn is nullable, so an unknown unit state goes out as null rather than false.
        /// </summary>
        public bool? IsUnitOn { get; set; }
        public bool IsStock { get; set; }
        public bool IsWorkOrder { get; set; }
        public bool IsUnitStatus { get; set; }
        public bool IsPlanned { get; set; }
        public string TriggeredBy { get; set; }
        public int? Priority { get; set; }
        public double? PlannedDurationMilliseconds { get; set; }
        public string SignalType { get; set; }
        /// <summary>
        /// StockCycle and its two type codes stay null when CreateAsync is given no cycle reading.
        /// </summary>
        public double? StockCycle { get; set; }
        public string StockCycleType { get; set; }
        public string StockCycleDurationType { get; set; }
        public bool ExcludeFromOee { get; set; }
    }
}
