/*
 * Produces a stepping numeric sequence converted to the reading's CLR type. GenerateValue resolves
 * the element type from _dataType and takes that type's range as doubles. It adds IncrementBy to
 * the stored _currentValue, restarting at the start value when a step reaches the type's limits or
 * EndValue. The result is then converted and optionally rounded. GetValue returns the cached value
 * while Timing does not allow generation.
 */
using System;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models.Simulation.Generators;

public class NwNumberGenerator : NwGeneratorBase
{
    private NwNumberGeneratorOptions _options;
    public NwNumberGenerator(DataCollectorTypes dataCollectorType, NwNumberGeneratorOptions options = null) : base(dataCollectorType)
    {
        _options = options ?? NwNumberGeneratorOptions.Default;
    }

    protected override bool IsInThrottlingPeriod
    {
        get
        {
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
        // Reads _dataType, so DataType must be set before the first generation; the three-argument
        // factory Create does this.
        var (_, collectorType) = _dataType.DataCollectorType(DataCollectorType);
        var destinationType = collectorType.IsArray ? collectorType.GetElementType() : collectorType;


        var maxValue = destinationType.MaxValue();
        var minValue = destinationType.MinValue();

        // A StartValue above the type's maximum falls back to 0.
        var startValue = _options.StartValue > maxValue ? 0 : _options.StartValue;
        // An EndValue outside the type's range becomes double.MaxValue, so only the type's limits
        // end the sequence.
        var endValue = _options.EndValue > maxValue || _options.EndValue < minValue ? double.MaxValue : _options.EndValue;
        var incrementBy = _options.IncrementBy > maxValue || _options.IncrementBy < minValue ? 1 : _options.IncrementBy;

        // The first call seeds the counter, and the step below is added before anything is
        // returned, so the start value is not the first output.
        if (_currentValue == null)
        {
            _currentValue = startValue;
        }

        var tempValue = _currentValue + _options.IncrementBy;

        // Example with StartValue 0, IncrementBy 5 and EndValue 20: outputs are 5, 10, 15; then 20
        // reaches EndValue, so 0 is returned, and 5 follows again.
        if (tempValue >= maxValue)
            _currentValue = startValue;
        else if (tempValue <= minValue)
            _currentValue = startValue;
        else if (tempValue >= endValue)
            _currentValue = startValue;
        else
            _currentValue = tempValue;

        // For integer types, Convert rounds to the nearest value with halves to even, so 2.5
        // becomes 2 as Int32.
        var result = ((double)_currentValue).ConvertToType(destinationType);
        // Rounding applies only to double and float, since other types are already whole numbers
        // after conversion.
        if (_options.Rounding.RoundTo != null)
        {
            if (destinationType == typeof(double))
            {
                result = Math.Round((double)result, _options.Rounding.RoundTo.Value);
            }
            else if (destinationType == typeof(float))
            {
                result = (float)Math.Round((float)result, _options.Rounding.RoundTo.Value);
            }
        }

        LastValue = result;
        _valueGeneratedOn = DateTime.Now;

        return result;
    }
}
