namespace Lorvilio.Mes.Model.Dto.Stoppage;

/// <summary>
/// Segmented Stoppage.
/// <para>To help manage massively long stoppages without data loss
/// or holding a large number of DB connections.</para>
/// </summary>
public class MesStoppageSliceDto : MesStoppageSliceBaseDto
{
    /// <summary>
    /// Primary Key
    /// </summary>
    public Guid Id { get; set; }
    
    /// <summary>
    /// remote Mongo ID if sent to remote server
    /// </summary>
    public Guid? RemoteId { get; set; }

    /// <summary>
    /// Purge, Sync and Remove are state markers for data sync.
    /// </summary>
    public bool Purge { get; set; }

    public bool Sync { get; set; }

    public bool Remove { get; set; }

    /// <summary>
    /// Shallow copy for creating new slices
    /// </summary>
    /// <returns></returns>
    public MesStoppageSliceDto ShallowCopy()
    {
        // Shallow copy, so all fields carry over; RemoteId and the sync markers are reset below.
        var copy = (MesStoppageSliceDto)MemberwiseClone();
        // Clears the key so the copy is stored as a new slice, not taken for the source row.
        copy.Id = Guid.Empty;
        copy.RemoteId = null;
        copy.Purge = false;
        copy.Sync = false;
        copy.Remove = false;

        return copy;
    }
}
