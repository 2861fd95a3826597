/*
 * Maps MES records to database tables through data-annotation attributes: a system status log,
 * test-production readings, units and work orders. The status, test-production and work-order
 * entities implement IStateSyncEntity and IEntity. They share a block of sync columns (remote_id,
 * purge, sync, remove) and an unmapped Timestamp that echoes StartedOnUtc. MesUnitEntity instead
 * derives from MesBaseDefinition and adds only its own columns. Every table and column name is
 * given explicitly, so renaming a property does not rename its column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Lorvilio.Mes.Entities.Entities;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Entities;

[Table("lorvilio_mes_status")]
public class MesSystemStatusEntity : IStateSyncEntity, IEntity
{
    [Column("id")]
    [Key]
    public Guid Id { get; set; }
    [Column("tenant_id")]
    public Guid? TenantId { get; set; }
    [Column("instance_id")]
    public Guid? InstanceId { get; set; }
    [Column("started_on")]
    public DateTimeOffset StartedOnUtc { get; set; }
    [Column("ended_on")]
    public DateTimeOffset? EndedOnUtc { get; set; }
    [Column("heartbeat_on")]
    public DateTimeOffset? HeartbeatOnUtc { get; set; }
    [Column("is_planned")]
    public bool? IsPlanned { get; set; }
    [Column("duration_milliseconds")]
    public double? DurationMilliseconds { get; set; }
    [Column("is_online")]
    public bool IsOnline { get; set; }

    [Column("remote_id")]
    public Guid? RemoteId { get; set; }
    /// <summary>
    /// Purge, Sync and Remove are concurrency tokens. EF Core puts their original values in the
    /// WHERE clause of each UPDATE or DELETE. If another writer has flipped one of these flags
    /// since the row was loaded, SaveChanges affects zero rows and throws
    /// DbUpdateConcurrencyException instead of overwriting the change.
    /// </summary>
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
    /// Computed from StartedOnUtc on every read and never stored. It has no column, so queries that
    /// must run in the database need to filter or sort on StartedOnUtc instead.
    /// </summary>
    [NotMapped]
    public DateTimeOffset? Timestamp => StartedOnUtc;
}

[Table("lorvilio_mes_test_prod")]
public class MesTestProductionEntity : IStateSyncEntity, IEntity
{
    [Column("id")]
    [Key]
    public Guid Id { get; set; }
    [Column("tenant_id")]
    public Guid? TenantId { get; set; }
    [Column("instance_id")]
    public Guid? InstanceId { get; set; }
    [Column("unit_uid")]
    public Guid UnitUid { get; set; }
    [Column("started_on")]
    public DateTimeOffset StartedOnUtc { get; set; }
    [Column("ended_on")]
    public DateTimeOffset? EndedOnUtc { get; set; }
    [Column("index")]
    public int? Index { get; set; }
    [Column("value")]
    public bool Value { get; set; }
    [Column("duration_milliseconds")]
    public double? DurationMilliseconds { get; set; }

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

    [NotMapped]
    public DateTimeOffset? Timestamp => StartedOnUtc;
}

/// <summary>
/// Unlike the neighbouring entities, it declares no key or sync flags itself; anything beyond these
/// four columns comes from MesBaseDefinition.
/// </summary>
[Table("lorvilio_mes_unit")]
public class MesUnitEntity : MesBaseDefinition
{
    [Column("device_uid")]
    public Guid DeviceUid { get; set; }
    [Column("uid")]
    public Guid Uid { get; set; }
    [Column("name")]
    public string Name { get; set; }
    [Column("inserted_on")]
    public DateTimeOffset InsertedOn { get; set; }
}

[Table("lorvilio_mes_workorder")]
public class MesWorkOrderEntity : IStateSyncEntity, IEntity
{
    [Column("id")]
    [Key]
    public Guid Id { get; set; }
    [Column("tenant_id")]
    public Guid? TenantId { get; set; }
    [Column("instance_id")]
    public Guid? InstanceId { get; set; }
    [Column("device_uid")]
    public Guid DeviceUid { get; set; }
    [Column("external_id")]
    public string ExternalId { get; set; }
    [Column("external_group_code")]
    public string ExternalGroupCode { get; set; }
    [Column("display_name")]
    public string DisplayName { get; set; }
    [Column("description")]
    public string Description { get; set; }
    [Column("unit_uid")]
    public Guid UnitUid { get; set; }
    [Column("reading_def_uid")]
    public Guid ReadingDefUid { get; set; }
    [Column("started_on")]
    public DateTimeOffset StartedOnUtc { get; set; }
    [Column("started_on_system")]
    public DateTimeOffset? StartedOnSystemTimeUtc { get; set; }
    [Column("ended_on")]
    public DateTimeOffset? EndedOnUtc { get; set; }
    [Column("order_no")]
    public string OrderNo { get; set; }
    [Column("is_work_order")]
    public bool IsWorkOrder { get; set; }
    [Column("is_stock")]
    public bool IsStock { get; set; }
    [Column("is_unit_on")]
    public bool? IsUnitOn { get; set; }
    [Column("duration_milliseconds")]
    public double? DurationMilliseconds { get; set; }
    [Column("stock_cycle")]
    public double? StockCycle { get; set; }
    [Column("stock_cycle_type")]
    public string StockCycleType { get; set; }
    [Column("stock_cycle_duration_type")]
    public string StockCycleDurationType { get; set; }
    [Column("stock_external_id")]
    public string StockExternalId { get; set; }
    /// <summary>
    /// The property and column names differ here: LINQ uses Source, while raw SQL and migrations
    /// see stock_source.
    /// </summary>
    [Column("stock_source")]
    public string Source { get; set; }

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

    [NotMapped]
    public DateTimeOffset? Timestamp => StartedOnUtc;
}
