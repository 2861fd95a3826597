namespace Lorvilio.Mes.Model;

/// <summary>
/// A DTO that is synced to the remote store; EntityType tells the target which record kind it is.
/// </summary>
public interface IStateSyncDtoBase
{
    SyncEntityTypes EntityType { get; }
}
