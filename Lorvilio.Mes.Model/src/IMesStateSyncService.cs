namespace Lorvilio.Mes.Model;

/// <summary>
/// Pushes locally stored MES records to the sync target and removes them there again.
/// </summary>
public interface IMesStateSyncService
{
    /// <summary>
    /// Creates or updates the record on the target and returns its id there.
    /// </summary>
    Task<Guid> SyncAsync<TDto>(TDto input, CancellationToken cancellationToken = default)
        where TDto : IStateSyncDtoBase;

    /// <summary>
    /// Deletes the record with the given target id; false when the target has no such record.
    /// </summary>
    Task<bool> DeleteAsync<TDto>(Guid remoteId, CancellationToken cancellationToken = default)
        where TDto : class, IStateSyncDtoBase;
}
