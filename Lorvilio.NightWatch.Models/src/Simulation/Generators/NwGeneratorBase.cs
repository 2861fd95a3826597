/*
 * Shared base for the simulation generators. It holds the data type, the last generation time and
 * a numeric working value that subclasses read and write. Any assigned DataType is checked through
 * the overridable ValidateDataType. Arrays are built by calling the subclass's GenerateValue
 * repeatedly; subclasses decide throttling and GetValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bogus;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models.Simulation.Generators;

public abstract class NwGeneratorBase
{
    protected NwDataTypes _dataType;
    /// <summary>
    /// Null until the first generation; subclasses pass it to their timing check.
    /// </summary>
    protected DateTime? _valueGeneratedOn;
    /// <summary>
    /// Working state kept between calls, such as the number generator's running counter or the bool
    /// generator's parity-coded value.
    /// </summary>
    protected double? _currentValue;

    protected abstract object GenerateValue();
    public abstract object GetValue();

    public DataCollectorTypes DataCollectorType { get; private set; }

    public NwDataTypes DataType
    {
        get => _dataType;
        set
        {
            // Throws before storing, so a rejected value leaves the previous data type in place.
            if (!ValidateDataType(value))
            {
                throw new ArgumentOutOfRangeException("_dataType",
                    "Data type not supported by data collector type"
                );
            }

            _dataType = value;
        }
    }
    protected object LastValue { get; set; }

    public NwGeneratorBase(DataCollectorTypes dataCollectorType)
    {
        DataCollectorType = dataCollectorType;
    }

    /// <summary>
    /// Default rule for numeric generators: bool is rejected, and so is any type that is not
    /// numeric.
    /// </summary>
    protected virtual bool ValidateDataType(NwDataTypes dataType)
    {
        var (_, collectorType) = dataType.DataCollectorType(DataCollectorType);
        if (collectorType == typeof(bool) || !dataType.IsNumeric(DataCollectorType))
        {
            return false;
        }

        return true;
    }

    protected virtual bool IsInThrottlingPeriod
    {
        get
        {
            return false;
        }
    }

    public object LastArrayValue { get; protected set; }

    public virtual object GetValueArray(int count)
    {
        // While throttled, the previous array comes back whole, or null if none has been built.
        if (IsInThrottlingPeriod)
        {
            return LastArrayValue;
        }

        var result = new List<object>();
        // Each GenerateValue call also advances subclass state, so a count of 3 on a number
        // generator yields three consecutive steps. A count of 0 gives an empty array; a negative
        // count makes Enumerable.Range throw.
        foreach (var i in Enumerable.Range(1, count))
        {
            var value = GenerateValue();
            result.Add(value);
        }

        LastArrayValue = result.ToArray();
        return LastArrayValue;
    }
}
