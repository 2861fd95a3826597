/*
 * Declares the same members as MesWorkOrderGetAllUnfinishedDto, so only the type name differs.
 */
namespace Lorvilio.Mes.Model.Dto.WorkOrder;

public class MesWorkOrderGetCurrentDto : CoreMesBaseDto
{
    public string? OrderNo { get; set; }

    public bool IsStock { get; set; }

    public bool IsWorkOrder { get; set; }

    public DateTimeOffset ReceivedOnUtc { get; set; }
}
