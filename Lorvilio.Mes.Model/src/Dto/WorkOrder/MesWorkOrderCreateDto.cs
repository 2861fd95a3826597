/*
 * Input for a work order or stock entry, carrying kind flags, unit state and the stock cycle
 * settings.
 */
namespace Lorvilio.Mes.Model.Dto.WorkOrder;

public class MesWorkOrderCreateDto
{
    public bool IsWorkOrder { get; set; }
    
    public bool IsStock { get; set; }

    public bool? IsUnitOn { get; set; }
    
    public double? StockCycle { get; set; }

    public string? StockCycleType { get; set; }

    public string? StockCycleDurationType { get; set; }
}
