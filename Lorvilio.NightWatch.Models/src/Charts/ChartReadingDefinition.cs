/*
 * Describes one chart reading and builds a key from its name, index and unit, plus a SHA-1 hash of
 * that key.
 */
using System;
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.Charts;

public record ChartReadingDefinition
{
    public bool Enabled { get; set; }
    public string? Name { get; set; }
    public string? DisplayName { get; set; }
    public string? MeasurementUnit { get; set; }
    /// <summary>
    /// Null parts interpolate as empty text, so Name "Temp", no Index and unit "C" give "Temp::C".
    /// </summary>
    public string Key => $"{Name}:{Index}:{MeasurementUnit}";
    /// <summary>
    /// Recomputed on every read, so it follows later changes to Name, Index or MeasurementUnit.
    /// </summary>
    public string KeyHash_Sha1 => EncryiptionUtils.CalculateSha1Hash(Key);
    public int? Index { get; set; }
}
