/*
 * Work-order lookup key like MesWorkOrderGetCurrentDto, but without ReceivedOnUtc.
 */
namespace Lorvilio.Mes.Model.Dto.WorkOrder;

public class MesWorkOrderGetDto : CoreMesBaseDto
{
    public string? OrderNo { get; set; }

    public bool IsStock { get; set; }

    public bool IsWorkOrder { get; set; }
}
