using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Entities.Entities;

/// <summary>
/// Columns shared by the device, unit and reading definition tables: key, tenant, configuration,
/// external ids and the sync flags.
/// </summary>
public abstract class MesBaseDefinition : IStateSyncEntity, IEntity
{
    [Column("id")]
    [Key]
    public Guid Id { get; set; }

    [Column("tenant_id")]
    public Guid? TenantId { get; set; }

    [Column("instance_id")]
    public Guid? InstanceId { get; set; }

    [Column("config_uid")]
    public Guid? ConfigUid { get; set; }

    [Column("external_id")]
    public string? ExternalId { get; set; }

    [Column("external_group_code")]
    public string? ExternalGroupCode { get; set; }

    [Column("remote_id")]
    public Guid? RemoteId { get; set; }

    [Column("purge")]
    [ConcurrencyCheck]
    public bool Purge { get; set; }

    [Column("sync")]
    [ConcurrencyCheck]
    public bool Sync { get; set; }

    [Column("remove")]
    [ConcurrencyCheck]
    public bool Remove { get; set; }

    /// <summary>
    /// Not stored; the definitions stores set it when they change a definition, and the sync
    /// orders by it.
    /// </summary>
    [NotMapped]
    public DateTimeOffset? Timestamp { get; set; }
}
