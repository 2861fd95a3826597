/*
 * Describes the plant hierarchy: a UnitGroup carries plant identifiers and a list of units, and
 * each Unit carries a byte id, its reading definitions and optional warm-up, optimum and cooling
 * limits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Lorvilio.NightWatch.Models.Configuration;

public class Unit:NamedModel
{
    public override string type => "unit";

    public byte UnitId { get; set; }
    
    /// <summary>
    /// Yields 0 when ReadingDefinitions is null instead of throwing.
    /// </summary>
    public int ReadingDefinitionCount => ReadingDefinitions?.Count ?? 0;

    public bool UndefinedStoppagesDisabled { get; set; }

    // Warm-up, optimum and cooling limits of the unit, stored with it by the Database sink.
    public double? MinWarming { get; set; }
    public int? WarmupTimeoutSec { get; set; }
    public double? MinOptimum { get; set; }
    public int? PeakLifetimeSec { get; set; }
    public int? CoolingTimeoutSec { get; set; }
        
    /// <summary>
    /// With Name Press and UnitId 3 this gives 'Press'[Unit Id=3]; a null or whitespace Name falls
    /// back to the base text.
    /// </summary>
    public override string ToString()
    {
        if (string.IsNullOrWhiteSpace(Name))
        {
            return base.ToString();
        }
        return $@"'{Name}'[Unit Id={UnitId}]";
    }

    public List<ReadingDefinition> ReadingDefinitions { get; set; } = new List<ReadingDefinition>();
}

public class UnitGroup : NamedModel
{
    public override string type => "unit_group";

    [Category("General")]
    [Browsable(true)]
    public Guid? PlantId { get; set; }

    [Category("General")]
    [Browsable(true)]
    public string PlantName { get; set; }
    
    [Category("General")]
    [Browsable(true)]
    public string PlantNo { get; set; }
    
    [Category("General")]
    [Browsable(true)]
    public string PlantCode { get; set; }

    [Browsable(false)]
    public int UnitCount => Units?.Count ?? 0;

    /// <summary>
    /// A new group starts with one unit named Default, so UnitCount is 1 before any unit is added.
    /// </summary>
    [Browsable(false)]
    public List<Unit> Units { get; set; } = new List<Unit>() { new Unit() { Name = "Default" } };
}
