namespace Lorvilio.Mes.Entities;

/// <summary>
/// An entity the state sync pushes to the remote store: RemoteId is its id there, Sync marks it
/// for pushing, Remove for deleting there, Purge for deleting here once pushed.
/// </summary>
public interface IStateSyncEntity
{
    Guid? RemoteId { get; set; }

    bool Purge { get; set; }

    bool Sync { get; set; }

    bool Remove { get; set; }

    DateTimeOffset? Timestamp { get; }
}
