/*
 * Produces simulated DateTime readings with Bogus. GetValue returns LastValue while Timing does
 * not allow generation; otherwise GenerateValue uses the first mode the options enable, checked in
 * the order Between, Future, Past, Soon, Recent. If none is enabled it falls back to a date within
 * 10 days after now. With PickAndIterate, the first picked date is kept in _prevResult and each
 * later call steps it forward instead of picking again.
 */
using System;
using Bogus;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models.Simulation.Generators;

public class NwDateTimeGenerator : NwGeneratorBase
{
    private readonly NwDateTimeGeneratorOptions _options;

    private readonly Faker _faker;
    /// <summary>
    /// Holds the iterating date for PickAndIterate. It is null until the first pick and is never
    /// reset, so it lasts for the generator's lifetime.
    /// </summary>
    private DateTime? _prevResult;

    public NwDateTimeGenerator(DataCollectorTypes dataCollectorType,
        NwDateTimeGeneratorOptions options = null,
        string locale = "en") : base(dataCollectorType)
    {
        _options = options ?? NwDateTimeGeneratorOptions.Default;
        _faker = new Faker(locale);
    }

    protected override bool ValidateDataType(NwDataTypes dataType)
    {
        var (_, collectorType) = dataType.DataCollectorType(DataCollectorType);
        if (collectorType == typeof(DateTime) || collectorType == typeof(DateTime[]))
        {
            return true;
        }

        return false;
    }

    protected override bool IsInThrottlingPeriod
    {
        get
        {
            // A missing Timing, or a false or null answer, keeps returning the cached value rather
            // than generating.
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
        DateTime result;

        // Once a start date is picked, later values only step forward from it. This path also
        // sets LastValue and _valueGeneratedOn, so throttling measures from the latest step.
        if (_options.PickAndIterate && _prevResult != null)
        {
            // Example with PickAndIterateSeconds unset: after a first pick of 12:00:00, later
            // calls yield 12:00:10, then 12:00:20.
            var secsToIterate = _options.PickAndIterateSeconds ?? 10;
            _prevResult = _prevResult.Value.AddSeconds(secsToIterate);
            _valueGeneratedOn = DateTime.Now;
            LastValue = _prevResult.Value;
            return _prevResult;
        }

        // The branches are checked in order, so options that enable several modes use the earliest
        // one; for example, Between wins when Between and Future are both set.
        if (_options.IsBetween)
        {
            result = _faker.Date.Between(_options.StartDate.Value, _options.EndDate.Value);
            if (_options.PickAndIterate && _prevResult == null)
                _prevResult = result;
        }
        else if (_options.IsFuture)
        {
            // IsFuture checks only ReferenceDate and YearsToGoForward. If YearsToGoBackward is
            // also set, this branch is still taken and Past is skipped.
            result = _faker.Date.Future(_options.YearsToGoForward.Value, _options.ReferenceDate);
            if (_options.PickAndIterate && _prevResult == null)
                _prevResult = result;
        }
        else if (_options.IsPast)
        {
            result = _faker.Date.Past(_options.YearsToGoBackward.Value, _options.ReferenceDate);
            if (_options.PickAndIterate && _prevResult == null)
                _prevResult = result;
        }
        else if (_options.IsSoon)
        {
            result = _faker.Date.Soon(_options.DaysToGoForward.Value, _options.ReferenceDate);
            if (_options.PickAndIterate && _prevResult == null)
                _prevResult = result;
        }
        else if (_options.IsRecent)
        {
            result = _faker.Date.Recent(_options.DaysToGoBackward.Value, _options.ReferenceDate);
            if (_options.PickAndIterate && _prevResult == null)
                _prevResult = result;
        }
        else
        {
            // Reached with default options, since every mode flag is false until its properties
            // are filled in; the result falls within 10 days after now.
            result = _faker.Date.Soon(10, DateTime.Now);
            if (_options.PickAndIterate && _prevResult == null)
                _prevResult = result;
        }

        // Stamping the time here restarts the throttle window from this pick.
        _valueGeneratedOn = DateTime.Now;

        LastValue = result;

        return result;
    }
}
