/*
 * Produces simulated numeric values for a data collector type using Bogus, within bounds taken
 * from the options and clamped to the type's range, with optional rounding. Between generations,
 * the timing options throttle output, and GetValue returns the previous LastValue instead of a new
 * number.
 */
#nullable enable

using System;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models.Simulation.Generators;

public class NwRandomNumberGenerator : NwGeneratorBase
{
    private readonly NwRandomNumberGeneratorOptions _options;
    private readonly Bogus.Faker _faker;

    public NwRandomNumberGenerator(
        DataCollectorTypes dataCollectorType,
        NwRandomNumberGeneratorOptions? options = null,
        string locale = "en"
    )
        : base(dataCollectorType)
    {
        _options = options ?? NwRandomNumberGeneratorOptions.Default;
        _faker = new Bogus.Faker(locale);
    }

    /// <summary>
    /// GetValue is throttled unless Timing.ShouldGenerate returns true, so with a null Timing it
    /// always returns LastValue and generates nothing new.
    /// </summary>
    protected override bool IsInThrottlingPeriod =>
        _options?.Timing?.ShouldGenerate(_valueGeneratedOn) != true;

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
        var dataType = _dataType.DataCollectorType(DataCollectorType);
        var type = dataType.Item2;
        var arrayType = type?.IsArray == true ? type.GetElementType() : type;

        double maxValue = arrayType.MaxValue();
        double minValue = arrayType.MinValue();

        double minLimit = 0d;
        // A requested minimum below the type's minimum falls back to 0, not to the type's minimum;
        // otherwise the requested minimum is used.
        object actualMinValue =
            _options.MinValue < minValue
                ? minLimit.ConvertToType(arrayType)
                : _options.MinValue.ConvertToType(arrayType);

        // A missing maximum, or one outside the type's range, falls back to the type's maximum.
        // For example, if the type's MaxValue() were 255, a requested 300 would give 255.
        object actualMaxValue =
            !_options.MaxValue.HasValue || _options.MaxValue > maxValue || _options.MaxValue < minValue
                ? maxValue.ConvertToType(arrayType)
                : _options.MaxValue.Value.ConvertToType(arrayType);

        object value = _faker.GenerateForType(
            arrayType,
            actualMinValue,
            actualMaxValue,
            _options.OnlyPositiveValues
        );

        // Round
        if (_options.Rounding.RoundTo.HasValue)
        {
            if (arrayType == typeof(double))
            {
                value = Math.Round((double)value, _options.Rounding.RoundTo.Value);
            }
            else if (arrayType == typeof(float))
            {
                value = (float)Math.Round((float)value, _options.Rounding.RoundTo.Value);
            }
        }

        LastValue = value;
        _valueGeneratedOn = DateTime.Now;
        return value;
    }
}
