/*
 * Produces simulated bool readings on a timer. GetValue returns the cached LastValue while
 * throttled and otherwise calls GenerateValue, which starts from InitialValue, flips the previous
 * value when RevertCurrent is set, or else picks a random value. Every path stamps
 * _valueGeneratedOn because throttling depends on Timing.ShouldGenerate.
 */
using System;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models.Simulation.Generators;

public class NwBooleanGenerator : NwGeneratorBase
{
    private readonly NwBooleanGeneratorOptions _options;
    public NwBooleanGenerator(DataCollectorTypes dataCollectorType, NwBooleanGeneratorOptions options = null) : base(dataCollectorType)
    {
        _options = options ?? NwBooleanGeneratorOptions.Default;
    }

    /// <summary>
    /// Accepts both bool and bool[] collector types, where the base rule rejects bool.
    /// </summary>
    protected override bool ValidateDataType(NwDataTypes dataType)
    {
        var (_, collectorType) = dataType.DataCollectorType(DataCollectorType);
        if (collectorType == typeof(bool) || collectorType == typeof(bool[]))
        {
            return true;
        }

        return false;
    }

    protected override bool IsInThrottlingPeriod
    {
        get
        {
            // A null Timing, or a null or false answer, counts as throttled. With no Timing,
            // GetValue keeps returning the last value, which is null before any generation.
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
    protected override object GenerateValue()
    {
        if (LastValue == null)
        {
            // An even _currentValue stands for true and an odd one for false, the same parity the
            // later branches read.
            _currentValue = _options.InitialValue ? 2 : 1;
            _valueGeneratedOn = DateTime.Now;
            LastValue = _options.InitialValue;

            return _options.InitialValue;
        }

        if (_options.RevertCurrent && LastValue != null)
        {
            var initValue = (bool)LastValue;
            // Flips by parity: a last value of false sets 2, giving true; a last value of true
            // sets 1, giving false.
            _currentValue = !initValue ? 2 : 1;
            LastValue = _currentValue % 2 == 0;
            _valueGeneratedOn = DateTime.Now;

            return LastValue;
        }

        // Random.Next never returns a negative number, and an even draw gives true.
        var maxValue = new Random(Guid.NewGuid().GetHashCode()).Next();

        _currentValue = maxValue;
        _valueGeneratedOn = DateTime.Now;

        var result = maxValue % 2 == 0;
        LastValue = result;
        return result;
    }
}
