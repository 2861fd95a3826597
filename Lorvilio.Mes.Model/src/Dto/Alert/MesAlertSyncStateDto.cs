/*
 * Alert data tagged with the fixed Alert entity type for state sync.
 */
namespace Lorvilio.Mes.Model.Dto.Alert;

public class MesAlertSyncStateDto : MesAlertDto, IStateSyncDtoBase
{
    public SyncEntityTypes EntityType => SyncEntityTypes.Alert;
}
