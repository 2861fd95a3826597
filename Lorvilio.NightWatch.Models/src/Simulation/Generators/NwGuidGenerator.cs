/*
 * Produces a new random Guid for each due reading and accepts only Guid or Guid[] data types.
 * GetValue returns the cached LastValue until the options' Timing reports that a value is due, and
 * GenerateValue records the generation time that the next Timing check measures from.
 */
using System;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models.Simulation.Generators;

/// <summary>
/// Produces a new Guid each time one is due.
/// </summary>
public class NwGuidGenerator : NwGeneratorBase
{
    private readonly NwGuidGeneratorOptions _options;
    public NwGuidGenerator(DataCollectorTypes dataCollectorType,
        NwGuidGeneratorOptions options = null) : base(dataCollectorType)
    {
        _options = options ?? NwGuidGeneratorOptions.Default;
    }

    protected override bool ValidateDataType(NwDataTypes dataType)
    {
        var (_, collectorType) = dataType.DataCollectorType(DataCollectorType);
        if (collectorType == typeof(Guid) || collectorType == typeof(Guid[]))
        {
            return true;
        }

        return false;
    }

    protected override bool IsInThrottlingPeriod
    {
        get
        {
            // Without Timing, shouldIGenerate is null, so every call is throttled and returns
            // LastValue, which stays null because GenerateValue is never reached through GetValue
            // or GetValueArray.
            var shouldIGenerate = _options?.Timing?.ShouldGenerate(_valueGeneratedOn);
            if (shouldIGenerate != null && shouldIGenerate.Value)
            {
                return false;
            }

            return true;
        }
    }

    public override object GetValue()
    {
        if (IsInThrottlingPeriod)
        {
            return LastValue;
        }
        return GenerateValue();
    }

    /// <summary>
    /// LastValue is set here, so a throttled GetValue returns the last Guid.
    /// </summary>
    protected override object GenerateValue()
    {
        // The time is recorded before the Guid is stored, so Timing measures from this Guid.
        _valueGeneratedOn = DateTime.Now;
        LastValue = Guid.NewGuid();
        return LastValue;
    }
}
