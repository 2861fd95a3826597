/*
 * Holds one reading's simulation settings: whether simulation is on, which reading definition and
 * data type it targets, and the nested generator options. Its attributes control how a property
 * grid labels, groups and hides each property.
 */
using System;
using System.ComponentModel;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models.Simulation;

[DisplayName("Reading Simulation Options")]
public class NwReadingSimulationOptions
{
    /// <summary>
    /// Returns the same fixed string for every instance and has no setter.
    /// </summary>
    [Browsable(false)]
    public string Type { get { return "reading_simulation_option"; } }
    [Browsable(false)]
    public Guid Uid { get; set; }

    [DisplayName("00. Enabled")]
    public bool Enabled { get; set; }


    /// <summary>
    /// Hidden from the grid but still settable in code.
    /// </summary>
    [DisplayName("01. Data Collctor Type")]
    [Browsable(false)]
    public DataCollectorTypes DataCollectorType { get; set; }

    [DisplayName("02. Reading Def. Name")]
    public string Name { get; set; }
    [DisplayName("03. Reading Def. Type")]
    public NwDataTypes DataType { get; set; }

    /// <summary>
    /// Starts as a new instance, so Options is non-null unless a caller assigns null; the converter
    /// lets the grid expand it in place.
    /// </summary>
    [Category("04. Options")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public NwSimulationOptions Options { get; set; } = new();
}
