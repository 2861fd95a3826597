/*
 * CoreMesBaseDto identifiers plus an order number, kind flags and a non-nullable ReceivedOnUtc.
 */
namespace Lorvilio.Mes.Model.Dto.WorkOrder;

public class MesWorkOrderGetAllUnfinishedDto : CoreMesBaseDto
{
    public string? OrderNo { get; set; }
    
    public bool IsStock { get; set; }

    public bool IsWorkOrder { get; set; }

    public DateTimeOffset ReceivedOnUtc { get; set; }
}
