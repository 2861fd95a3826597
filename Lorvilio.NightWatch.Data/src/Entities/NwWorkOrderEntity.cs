/*
 * Database entity for an external work order on one unit of a device, scoped by tenant and
 * instance. It holds the external identifiers and group code, order and stock numbers, a
 * description and display name, and the stock cycle details. Start and end times are UTC offsets,
 * and the end is nullable.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.Entities;

/// <summary>
/// Represents an external work order running on a unit. Also stored as a MongoDB document and a
/// RethinkDB row, where Id is the document id.
/// </summary>
[Table("lorvilio_nightwatch_work_order")]
public class NwWorkOrderEntity
{
    [Key]
    [Column("id")]
    public Guid Id { get; set; }

    [Column("tenant_id")]
    public Guid TenantId { get; set; }

    [Column("instance_id")]
    public Guid InstanceId { get; set; }

    [Column("device_uid")]
    public Guid DeviceUid { get; set; }

    [Column("unit_uid")]
    public Guid UnitUid { get; set; }

    [Column("external_id")]
    public string ExternalId { get; set; }

    [Column("stock_external_id")]
    public string StockExternalId { get; set; }

    [Column("order_no")]
    public string OrderNo { get; set; }

    [Column("description")]
    public string Description { get; set; }

    [Column("external_group_code")]
    public string ExternalGroupCode { get; set; }

    [Column("display_name")]
    public string DisplayName { get; set; }

    [Column("started_on_utc")]
    public DateTimeOffset StartedOnUtc { get; set; }

    /// <summary>
    /// Nullable, so a work order can be stored before its end time is known.
    /// </summary>
    [Column("ended_on_utc")]
    public DateTimeOffset? EndedOnUtc { get; set; }

    [Column("stock_no")]
    public string StockNo { get; set; }

    /// <summary>
    /// Optional cycle value of the stock; its cycle type and duration type are kept as free text in
    /// the columns below.
    /// </summary>
    [Column("stock_cycle")]
    public double? StockCycle { get; set; }

    [Column("stock_cycle_type")]
    public string StockCycleType { get; set; }

    [Column("stock_cycle_duration_type")]
    public string StockCycleDurationType { get; set; }
}
