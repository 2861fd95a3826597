/*
 * Abstract base for reading rows. Data annotations give the primary key and a snake_case column
 * name for each property, and the entity type configs add indexes and defaults.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data;

public abstract class NwBaseData
{
    [Key]
    [Column("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// TenantId and InstanceId are nullable, and they lead the composite index that each data
    /// entity config builds with ReadingDefinitionUid, VersionNo and ExternalId.
    /// </summary>
    [Column("tenant_id")]
    public Guid? TenantId { get; set; }

    [Column("instance_id")]
    public Guid? InstanceId { get; set; }

    /// <summary>
    /// The definition's Uid from the configuration, not the primary key of its definition row.
    /// </summary>
    [Column("readingdef_uid")]
    public Guid ReadingDefinitionUid { get; set; }

    [Column("external_id")]
    public string ExternalId { get; set; }

    [Column("time")]
    public DateTimeOffset Time { get; set; }

    [Column("inserted_on")]
    public DateTimeOffset InsertedOn { get; set; }

    [Column("source_utc_timestamp")]
    public DateTimeOffset? SourceUtcTimestamp { get; set; }

    [Column("server_utc_timestamp")]
    public DateTimeOffset? ServerUtcTimestamp { get; set; }

    [Column("index")]
    public int? Index { get; set; }

    [Column("correlation_id")]
    public long? CorrelationId { get; set; }

    [Column("is_expression")]
    public bool? IsExpression { get; set; }

    [Column("version_no")]
    public int? VersionNo { get; set; }

    [Column("is_simulation")]
    public bool? IsSimulation { get; set; }

    [Column("local_data_day")]
    public DateOnly? LocalDataDay { get; set; }

    /// <summary>
    /// The initializer only sets false on new objects in memory. The data type configs also make
    /// false the column's database default.
    /// </summary>
    [Column("is_manual_entry")]
    public bool? IsManualEntry { get; set; } = false;
}
