/*
 * Base for definition records, holding an Id, optional scoping identifiers, external keys, a
 * RemoteId and three flags: Purge, Sync and Remove.
 */
namespace Lorvilio.Mes.Model.Dto.Definitions;

public class MesBaseDefinitionDto
{
    public Guid Id { get; set; }

    public Guid? TenantId { get; set; }
        
    public Guid? InstanceId { get; set; }
        
    /// <summary>
    /// MesDeviceDto hides this property with its own ConfigUid via new, so a value set through a
    /// MesDeviceDto reference is not visible through a MesBaseDefinitionDto reference.
    /// </summary>
    public Guid? ConfigUid { get; set; }
    
    public string? ExternalId { get; set; }

    public string? ExternalGroupCode { get; set; }

    /// <summary>
    /// remote Mongo ID if sent to remote server
    /// </summary>
    public Guid? RemoteId { get; set; }

    public bool Purge { get; set; }

    public bool Sync { get; set; }

    public bool Remove { get; set; }
}
