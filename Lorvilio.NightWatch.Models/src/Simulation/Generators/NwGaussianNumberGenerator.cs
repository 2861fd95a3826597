/*
 * Produces numeric readings drawn by the Faker extension GenerateGaussianRndForType from the
 * options' Mean and Deviation, keyed on the collector type that DataType resolves to. GetValue
 * hands back the cached LastValue until the options' Timing reports that a value is due.
 * GenerateValue then draws a value, optionally rounds it, and stores LastValue and the generation
 * time that the next Timing check reads. Data type checks fall to the base rule: numeric and not
 * bool.
 */
using System;
using System.ComponentModel;
using Bogus;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models.Simulation.Generators;

/// <summary>
/// Other numeric types get a uniform value across the type's full range.
/// </summary>
[Description("Supports only Int32, Int64, Double, Single (Float). For other types random number is generated")]

public class NwGaussianNumberGenerator : NwGeneratorBase
{
    private readonly NwGaussianNumberGeneratorOptions _options;
    private readonly Faker _faker;

    public NwGaussianNumberGenerator(DataCollectorTypes dataCollectorType,
        NwGaussianNumberGeneratorOptions options = null,
        string locale = "en") : base(dataCollectorType)
    {
        // Null options fall back to the shared defaults, so _options is set after construction.
        _options = options ?? NwGaussianNumberGeneratorOptions.Default;
        _faker = new Faker(locale);
    }

    protected override bool IsInThrottlingPeriod
    {
        get
        {
            // With no Timing this is null, so the generator stays throttled and LastValue stays
            // null.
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
        // This uses _dataType, so DataType must be set before the first value is produced.
        var (_, collectorType) = _dataType.DataCollectorType(DataCollectorType);

        var result = _faker.GenerateGaussianRndForType(collectorType, _options.Mean, _options.Deviation);
        // Rounding applies only to double and float; integer results are returned unchanged.
        if (_options.Rounding.RoundTo != null)
        {
            if (collectorType == typeof(double))
            {
                // For example, RoundTo 2 turns 3.14159 into 3.14.
                result = Math.Round((double)result, _options.Rounding.RoundTo.Value);
            }
            else if (collectorType == typeof(float))
            {
                result = (float)Math.Round((float)result, _options.Rounding.RoundTo.Value);
            }
        }

        LastValue = result;
        _valueGeneratedOn = DateTime.Now;

        return result;
    }
}
