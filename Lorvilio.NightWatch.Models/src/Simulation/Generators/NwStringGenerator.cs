/*
 * Produces simulated strings with Bogus as a file path, a directory path, a file name, or a word
 * with a prefix and postfix. Output is throttled by the timing options, like the numeric
 * generator.
 */
#nullable enable

using System;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models.Simulation.Generators;

public class NwStringGenerator : NwGeneratorBase
{
    private NwStringGeneratorOptions _options;
    private readonly Bogus.Faker _faker;

    public NwStringGenerator(
        DataCollectorTypes dataCollectorType,
        NwStringGeneratorOptions? options = null,
        string locale = "en"
    )
        : base(dataCollectorType)
    {
        _options = options ?? NwStringGeneratorOptions.Default;
        _faker = new Bogus.Faker(locale);
    }

    /// <summary>
    /// Accepts only types that map to string or string[] for this data collector type.
    /// </summary>
    protected override bool ValidateDataType(NwDataTypes dataType)
    {
        var type = dataType.DataCollectorType(DataCollectorType).Item2;

        if (type == typeof(string) || type == typeof(string[]))
        {
            return true;
        }

        return false;
    }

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

    /// <summary>
    /// LastValue is set on each generation, so throttled calls return the last generated string.
    /// </summary>
    protected override object GenerateValue()
    {
        // The timestamp is set before the branches, so it covers every kind of string. The first
        // true flag wins, checked in the order file path, directory, file name.
        _valueGeneratedOn = DateTime.Now;
        if (_options.AsFilePath)
        {
            return LastValue = _faker.System.FilePath();
        }

        if (_options.AsDirectory)
        {
            return LastValue = _faker.System.DirectoryPath();
        }

        if (_options.AsFileName)
        {
            return LastValue = _faker.System.FileName();
        }

        // With Prefix "X-" and Postfix "-1", the result is X- plus a word plus -1, and a null
        // prefix or postfix adds nothing.
        return LastValue = _options.Prefix + _faker.Lorem.Word() + _options.Postfix;
    }
}
