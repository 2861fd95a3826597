using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models.WorkOrder;

public class StockCyclePayload
{
    public Guid TenantId { get; set; }

    public Guid DeviceUid { get; set; }

    public Guid UnitUid { get; set; }
}

/// <summary>
/// Type and DurationType travel as enum names in JSON, not as numbers.
/// </summary>
public class WorkOrderStockCyclePayload
{
    public double? Duration { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public NwCycleTypes? Type { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public NwCycleDurationTypes? DurationType { get; set; }

    /// <summary>
    /// A null or zero Duration makes the cycle invalid, because comparisons with null are false.
    /// </summary>
    public bool IsValid => Duration > 0 && Type != null && DurationType != null;

    // see if the cycle data is a valid signal for undefined stoppage calculation
    public bool IsValidCycleSignalForUndefinedStoppage
        => ModelExtensions.IsValidCycleSignalForUndefinedStoppage(Type, DurationType);

    // see if the cycle type is valid for undefined stoppage calculation
    public bool IsValidCycleTypeForUndefinedStoppage
        => ModelExtensions.IsValidCycleTypeForUndefinedStoppage(Type);
}

public class WorkOrderStockPayload
{
    public string? StockNo { get; set; }
    public string? StockExternalId { get; set; }
}
