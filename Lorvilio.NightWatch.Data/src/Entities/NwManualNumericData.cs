using Microsoft.EntityFrameworkCore;
using Lorvilio.NightWatch.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.Entities;

/// <summary>
/// Represents manually entered / or copied forward numeric data for display on live dashboard.
/// </summary>
[Table("lorvilio_nightwatch_data_manual_numeric")]
public class NwManualNumericData
{
    /// <summary>
    /// Unique Identifier, <b>NOT</b> Reading Definition Identifier.
    /// </summary>
    [Key]
    [Column("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Tenant Identifier
    /// </summary>
    [Column("tenant_id")]
    public Guid? TenantId { get; set; }

    /// <summary>
    /// Data Collector Instance Identifier / can get used for routing if needed down the line.
    /// </summary>
    [Column("instance_id")]
    public Guid? InstanceId { get; set; }

    /// <summary>
    /// Reading Definition Identifier
    /// </summary>
    [Column("readingdef_uid")]
    public Guid ReadingDefinitionUid { get; set; }

    /// <summary>
    /// Historian Log Time
    /// </summary>
    [Column("time")]
    public DateTimeOffset Time { get; set; }

    /// <summary>
    /// Double Precision Value
    /// </summary>
    [Column("value")]
    public double? Value { get; set; }

    /// <summary>
    /// Index, if any
    /// </summary>
    [Column("index")]
    public int? Index { get; set; }

    /// <summary>
    /// Aggregation Method
    /// </summary>
    [Column("agg_method")]
    public NwReadingAggregations AggregationMethod { get; set; }

    /// <summary>
    /// Version against which this record is being inserted.
    /// </summary>
    [Column("version_no")]
    public int? VersionNo { get; set; }

    /// <summary>
    /// When was this entry inserted on.
    /// </summary>
    [Column("inserted_on")]
    public DateTimeOffset InsertedOn { get; set; }

    /// <summary>
    /// Date of data in regional timezone maintained.
    /// </summary>
    [Column("local_data_day", TypeName = "Date")]
    public DateOnly? LocalDataDay { get; set; }

    /// <summary>
    /// Flag to indicate that the last availabe day's data got copied forward if current day has no data.
    /// </summary>
    [Column("copied_from_prev_days")]
    public bool CopiedFromPrevDays { get; set; }
}
