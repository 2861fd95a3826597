/*
 * Unit DTO tagged for state sync as entity type Unit.
 */
namespace Lorvilio.Mes.Model.Dto.Definitions
{
    public class MesUnitStateSyncDto : MesUnitDto, IStateSyncDtoBase
  {
    public SyncEntityTypes EntityType => SyncEntityTypes.Unit;
  }
}
