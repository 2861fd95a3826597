namespace Lorvilio.NightWatch.Models.WorkOrder;

// A shadowed work order suitable for external communication with JSON formatting
public class MesExternalWorkOrderPayload
{
    public MesWorkOrderPayloadUnitId? Unit { get; set; }
    public MesWorkOrderPayload? Order { get; set; }
    public WorkOrderStockPayload? Stock { get; set; }
    public WorkOrderStockCyclePayload? StockCycle { get; set; }

    public string? StockExternalId => Stock?.StockExternalId;

    public bool? IsTestProduction { get; set; }

    /// <summary>
    /// Returns 0 unless the cycle is both a valid undefined-stoppage signal and complete, with a
    /// positive duration, type and duration type.
    /// </summary>
    public double CalculateCycle()
    {
        // see if the cycle data is a valid signal for undefined stoppage calculation
        if (StockCycle?.IsValidCycleSignalForUndefinedStoppage != true)
            return 0;

        // IsValid already guarantees Type, DurationType and Duration are non-null here.
        if ((StockCycle?.IsValid ?? false))
        {
            return ModelExtensions.CalculateCycle(
                StockCycle.Type, StockCycle.DurationType, StockCycle.Duration);
        }
        // 0 means no usable cycle.
        return 0;
    }
}

public class MesWorkOrderPayload
{
    /// <summary>
    /// ExternalId maps to the work order uid in MES
    /// </summary>
    public string? ExternalId { get; set; }

    /// <summary>
    /// ExternalGroupCode maps to the SingleForDatalogger or given prefix in MES
    /// </summary>
    public string? ExternalGroupCode { get; set; }
    public string? DisplayName { get; set; }
    public string? Description { get; set; }
    public string? OrderNo { get; set; }

    public DateTimeOffset StartedOnUtc { get; set; }
    public DateTimeOffset? EndedOnUtc { get; set; }
}
