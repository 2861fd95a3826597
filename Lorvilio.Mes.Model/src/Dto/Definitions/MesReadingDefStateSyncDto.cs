/*
 * Reading definition DTO tagged for state sync as entity type ReadingDefinition.
 */
namespace Lorvilio.Mes.Model.Dto.Definitions
{
    public class MesReadingDefStateSyncDto: MesReadingDefDto, IStateSyncDtoBase
  {
    public SyncEntityTypes EntityType => SyncEntityTypes.ReadingDefinition;
  }
}
