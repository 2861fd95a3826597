using Lorvilio.NightWatch.Models;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.Entities;

/// <summary>
/// Represents the relationship mapping between a Data Collector Configuration item.
/// </summary>
[Table("lorvilio_nightwatch_config_item_ref")]
public class NwConfigItemRefEntity
{
    /// <summary>
    /// Unique identifier, primary key
    /// </summary>
    [Key]
    [Column("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// Unique identifier for Tenants.
    /// </summary>
    [Column("tenant_id")]
    public Guid? TenantId { get; set; }

    /// <summary>
    /// Data Collector Instance Identifier against which data is being saved against.
    /// </summary>
    [Column("instance_id")]
    public Guid? InstanceId { get; set; }

    /// <summary>
    /// Unique Identifier of the related configuration instance
    /// </summary>
    [Column("config_id")]
    public Guid DataCollectorConfigId { get; set; }

    /// <summary>
    /// Configuration Item Identifier (Device / Device Unit / Reading Def / External Data Collector / External Data Param)
    /// </summary>
    [Column("item_id")]
    public Guid ItemId { get; set; }

    /// <summary>
    /// Indicates the type of item across [All / Device / Unit / Reading Def / External Data Def / External Data Param]
    /// </summary>
    [Column("item_type")]
    public DataCollectorConfigItemTypes ItemType { get; set; }

    /// <summary>
    /// Item Type Name value.
    /// </summary>
    [Column("item_type_name")]
    public string? ItemTypeName { get; set; }

    /// <summary>
    /// Reference against which the item is mapped.
    /// </summary>
    [Column("ref_id")]
    public Guid RefId { get; set; }

    /// <summary>
    /// Type of the Reference against which the item is mapped.
    /// </summary>
    [Column("ref_type")]
    public DataCollectorConfigItemRefTypes RefType { get; set; }

    /// <summary>
    /// Ref Type Name value.
    /// </summary>
    [Column("ref_type_name")]
    public string? RefTypeName { get; set; }

    /// <summary>
    /// Name of the reference item
    /// </summary>
    [Column("ref_name")]
    public string? RefName { get; set; }

    /// <summary>
    /// Code of the reference item
    /// </summary>
    [Column("ref_group_code")]
    public string? RefGroupCode { get; set; }

    /// <summary>
    /// Version number of the configuration this item belongs to.
    /// </summary>
    [Column("version_no")]
    public int? VersionNo { get; set; }

    /// <summary>
    /// Hierarchy Code if any (Applicables only against Device Units, Reading Defs and External Data Params)
    /// </summary>
    [Column("ref_hierarchy_code")]
    public string? RefHierarchyCode { get; set; }

    /// <summary>
    /// Keep / skip the item during version incrementing.
    /// </summary>
    [Column("keep")]
    public bool? Keep { get; set; }
}
