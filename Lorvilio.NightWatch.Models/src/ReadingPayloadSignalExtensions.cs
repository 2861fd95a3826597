using System.Globalization;
using System.Text.Json;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models;

/// <summary>
/// What a reading means to MES, read from its definition's extra props.
/// </summary>
public static class ReadingPayloadSignalExtensions
{
    /// <summary>
    /// A null reading or one without extra props has signal type None, so each of these returns
    /// false.
    /// </summary>
    public static bool IsUnitStatus(this ReadingPayload r) => r.SignalType() == NwSignalTypes.STATUS;
    public static bool IsStoppage(this ReadingPayload r) => r.SignalType() == NwSignalTypes.STOP;
    public static bool IsPulseCounterReset(this ReadingPayload r) => r.SignalType() == NwSignalTypes.PULSE_COUNT_RESET;
    public static bool IsCounter(this ReadingPayload r) => r.SignalType() == NwSignalTypes.COUNT;
    public static bool IsPulseCounter(this ReadingPayload r) => r.SignalType() == NwSignalTypes.PULSE_COUNT;
    public static bool IsScrapCounter(this ReadingPayload r) => r.SignalType() == NwSignalTypes.SCRAP;
    public static bool IsProdErrorCounter(this ReadingPayload r) => r.SignalType() == NwSignalTypes.PROD_ERROR;
    public static bool IsWorkOrderNoSignal(this ReadingPayload r) => r.SignalType() == NwSignalTypes.WORK_ORDER_NO;
    public static bool IsStockNoSignal(this ReadingPayload r) => r.SignalType() == NwSignalTypes.STOCK_NO;
    public static bool IsAlertSignal(this ReadingPayload r) => r.SignalType() == NwSignalTypes.ALERT_SIGNAL;
    public static bool IsAlertArray(this ReadingPayload r) => r.SignalType() == NwSignalTypes.ALERT_ARRAY;
    public static bool IsStockCycleSignal(this ReadingPayload r) => r.SignalType() == NwSignalTypes.STOCK_CYCLE;
    public static bool IsTestProd(this ReadingPayload r) => r.SignalType() == NwSignalTypes.TEST_PROD;

    /// <summary>
    /// PULSE_COUNT_RESET is not a counter here.
    /// </summary>
    public static bool IsAnyCounter(this ReadingPayload r)
        => r.SignalType() is NwSignalTypes.COUNT or NwSignalTypes.PULSE_COUNT or NwSignalTypes.SCRAP or NwSignalTypes.PROD_ERROR;

    /// <summary>
    /// ReadingDefExtraProps is read without a null check only after IsAnyCounter is true, which
    /// needs it non-null.
    /// </summary>
    public static bool IsLongCycleCounter(this ReadingPayload r)
        => r.IsAnyCounter() && r.ReadingDefExtraProps.IsLongCycleCounter;

    public static bool IsPlanned(this ReadingPayload r)
        => r?.ReadingDefExtraProps?.SignalCetagoryEnum == NwSignalCategory.PLANNED;

    /// <summary>
    /// The value, as invariant text, equals the definition's StopStartValue.
    /// </summary>
    public static bool IsSignalStarted(this ReadingPayload r)
        => r?.Value != null && ValueText(r) == r.ReadingDefExtraProps?.StopStartValue;

    /// <summary>
    /// The value, as invariant text, equals the definition's StopEndValue.
    /// </summary>
    public static bool IsSignalEnded(this ReadingPayload r)
        => r?.Value != null && ValueText(r) == r.ReadingDefExtraProps?.StopEndValue;

    /// <summary>
    /// Whether the newest unit status reading says the unit is on, i.e. no unit-status stoppage
    /// has started (a stoppage starts at the signal start value); null when there is none.
    /// </summary>
    public static bool? IsUnitOn(this IEnumerable<ReadingPayload> readings)
        => Latest(readings, x => x.IsUnitStatus()) is { } r ? !r.IsSignalStarted() : null;

    /// <summary>
    /// Whether the newest test production reading says it runs; null when there is none.
    /// </summary>
    public static bool? IsTestProductionOn(this IEnumerable<ReadingPayload> readings)
        => Latest(readings, x => x.IsTestProd())?.IsSignalStarted();

    /// <summary>
    /// A copy that can be changed without touching the original, its extra props included.
    /// </summary>
    public static ReadingPayload Copy(this ReadingPayload r)
    {
        if (r is null) return null;

        // A new ReadingPayload property has to be added here too, or copies drop it. Only the
        // extra props are cloned, by a JSON round trip that keeps what System.Text.Json
        // serializes; Value and ExtraTags are assigned as they are.
        return new ReadingPayload(r.Version)
        {
            TenantId = r.TenantId,
            InstanceId = r.InstanceId,
            DeviceUid = r.DeviceUid,
            UnitUid = r.UnitUid,
            UnitName = r.UnitName,
            UnitExternalId = r.UnitExternalId,
            ReadingDefUid = r.ReadingDefUid,
            ReadingDefName = r.ReadingDefName,
            ReadingDefDisplayText = r.ReadingDefDisplayText,
            ReadingDefExternalId = r.ReadingDefExternalId,
            ReadingDefExtraProps = r.ReadingDefExtraProps is null
                ? null
                : JsonSerializer.Deserialize<ReadingDefinitionExtraProps>(JsonSerializer.Serialize(r.ReadingDefExtraProps)),
            ReceivedOnUtc = r.ReceivedOnUtc,
            SourceUtcTimestamp = r.SourceUtcTimestamp,
            ServerUtcTimestamp = r.ServerUtcTimestamp,
            Value = r.Value,
            ValueType = r.ValueType,
            Index = r.Index,
            CorrelationId = r.CorrelationId,
            MeasurementUnit = r.MeasurementUnit,
            IsExpression = r.IsExpression,
            DeviceExternalGroupCode = r.DeviceExternalGroupCode,
            UnitExternalGroupCode = r.UnitExternalGroupCode,
            ReadingDefExternalGroupCode = r.ReadingDefExternalGroupCode,
            TimeZoneOffset = r.TimeZoneOffset,
            ReceivedOnSystemTimeUtc = r.ReceivedOnSystemTimeUtc,
            UndefinedStoppagesDisabled = r.UndefinedStoppagesDisabled,
            DeviceModel = r.DeviceModel,
            ExtraTags = r.ExtraTags,
            IsSimulation = r.IsSimulation,
        };
    }

    private static NwSignalTypes SignalType(this ReadingPayload r)
        => r?.ReadingDefExtraProps?.SignalTypeEnum ?? NwSignalTypes.None;

    /// <summary>
    /// Invariant culture makes the comparison locale-free: 1.5 gives "1.5" and true gives "True".
    /// It is an exact, case-sensitive match with StopStartValue or StopEndValue.
    /// </summary>
    private static string ValueText(ReadingPayload r) => Convert.ToString(r.Value, CultureInfo.InvariantCulture);

    /// <summary>
    /// Newest by ReceivedOnUtc. Among equal times the earliest in sequence wins, as the sort is
    /// stable. A null sequence, null entries or no match give null, and for IsUnitOn a status
    /// reading with a null Value counts as on.
    /// </summary>
    private static ReadingPayload Latest(IEnumerable<ReadingPayload> readings, Func<ReadingPayload, bool> filter)
        => readings?.Where(x => x != null && filter(x)).OrderByDescending(x => x.ReceivedOnUtc).FirstOrDefault();
}
