/*
 * CoreMesBaseDto identifiers plus an optional ReceivedOnUtc timestamp.
 */
namespace Lorvilio.Mes.Model.Dto.Stoppage;

public class MesStoppageGetUnfinishedSliceDto : CoreMesBaseDto
{
    public DateTimeOffset? ReceivedOnUtc { get; set; }
}
