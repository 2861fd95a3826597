using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data;

/// <summary>
/// Columns shared by definition tables. The Guid key is set by the publish services from a
/// sequential GuidGenerator.
/// </summary>
public abstract class NwBaseDefinition
{
    [Key]
    [Column("id")]
    public Guid Id { get; set; }

    [Column("tenant_id")]
    public Guid? TenantId { get; set; }

    [Column("instance_id")]
    public Guid? InstanceId { get; set; }

    [Column("external_id")]
    public string ExternalId { get; set; }

    [Column("external_group_code")]
    public string ExternalGroupCode { get; set; }

    [Column("display_name")]
    public string DisplayName { get; set; }

    [Column("version_no")]
    public int? VersionNo { get; set; }
}
