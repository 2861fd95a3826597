/*
 * Type helpers for the generators. MaxValue and MinValue read a type's static MaxValue and
 * MinValue fields by reflection and return them as doubles. ConvertToType turns a double back into
 * one of ten numeric types. GenerateForType and GenerateGaussianRndForType draw uniform or
 * Gaussian random values through Bogus. Types are matched by Type.Name, so any name outside the
 * listed ones throws NotSupportedException in the conversion and uniform paths.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Bogus.Distributions.Gaussian;

namespace Lorvilio.NightWatch.Models.Simulation;
public static class NwGeneratorExtensions
{
    public static double MaxValue(this Type typeValue)
    {
        var _typeValue = typeValue;
        // An array type is measured by its element type.
        if (_typeValue.IsArray)
        {
            _typeValue = _typeValue.GetElementType();
        }

        try
        {
            // For a type with no public static MaxValue field, GetField returns null, so the
            // GetValue call fails and the catch reports it as InvalidOperationException.
            var value = _typeValue.GetField("MaxValue").GetValue(null);
            // For long and ulong, the bound is lowered by 1,000,000. The exact maximum converts to
            // a double of 2^63 or 2^64, one past the maximum, which Convert.ToInt64 or
            // Convert.ToUInt64 rejects as overflow when converting back.
            if (typeValue == typeof(long))
            {
                return Convert.ToDouble((long)(value) - 1000000);
            }
            else if (typeValue == typeof(ulong))
            {
                return Convert.ToDouble((ulong)(value) - 1000000);
            }

            return Convert.ToDouble(value);
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException("MaxValue field not found on type " + _typeValue.Name, ex);
        }
    }

    public static double MinValue(this Type typeValue)
    {
        var _typeValue = typeValue;
        if (_typeValue.IsArray)
        {
            _typeValue = _typeValue.GetElementType();
        }

        try
        {
            return Convert.ToDouble(_typeValue.GetField("MinValue").GetValue(null));
        }
        catch
        {
            throw new InvalidOperationException("MinValue field not found on type " + _typeValue.Name);
        }
    }

    public static object ConvertToType(this double value, Type clrType)
    {
        // Convert rounds to the nearest value with halves to even and throws OverflowException
        // outside the target range. Because matching is by Name, Nullable types reach the default
        // branch.
        switch (clrType.Name)
        {
            case "Byte": return Convert.ToByte(value);
            case "SByte": return Convert.ToSByte(value);
            case "Int32": return Convert.ToInt32(value);
            case "UInt32": return Convert.ToUInt32(value);
            case "Int16": return Convert.ToInt16(value);
            case "UInt16": return Convert.ToUInt16(value);
            case "Int64": return Convert.ToInt64(value);
            case "UInt64": return Convert.ToUInt64(value);
            case "Double": return Convert.ToDouble(value);
            case "Single": return Convert.ToSingle(value);
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// min and max must be boxed as exactly the target type, because each case unboxes them with a
    /// direct cast; an int passed for a Byte throws InvalidCastException.
    /// </summary>
    public static object GenerateForType(this Bogus.Faker faker, Type clrType, object min, object max, bool onlyPositive)
    {
        switch (clrType.Name)
        {
            // With onlyPositive the lower bound is at least 1; a larger min stays.
            case "Byte": return faker.Random.Byte(onlyPositive ? Math.Max((byte)1, (byte)min) : (byte)min, (byte)max);
            case "SByte": return faker.Random.SByte(onlyPositive ? Math.Max((sbyte)1, (sbyte)min) : (sbyte)min, (sbyte)max);
            case "Int32": return faker.Random.Int(onlyPositive ? Math.Max(1, (int)min) : (int)min, (int)max);
            case "UInt32": return faker.Random.UInt(onlyPositive ? Math.Max(1, (uint)min) : (uint)min, (uint)max);
            case "Int16": return faker.Random.Short(onlyPositive ? Math.Max((short)1, (short)min) : (short)min, (short)max);
            case "UInt16": return faker.Random.UShort(onlyPositive ? Math.Max((ushort)1, (ushort)min) : (ushort)min, (ushort)max);
            case "Int64": return faker.Random.Long(onlyPositive ? Math.Max(1, (long)min) : (long)min, (long)max);
            case "UInt64": return faker.Random.ULong(onlyPositive ? Math.Max(1, (ulong)min) : (ulong)min, (ulong)max);
            case "Double": return faker.Random.Double(onlyPositive ? Math.Max(1, (double)min) : (double)min, (double)max);
            case "Single": return faker.Random.Float(onlyPositive ? Math.Max(1, (float)min) : (float)min, (float)max);
            default:
                throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Names the four types that have a dedicated Gaussian case below.
    /// </summary>
    public static bool SupportsGaussianReandom(this Type clrType)
    {
        switch (clrType.Name)
        {
            case "Int32": return true;
            case "Int64": return true;
            case "Double": return true;
            case "Single": return true;
            default:
                return false;
        }
    }

    public static object GenerateGaussianRndForType(this Bogus.Faker faker, Type clrType, double mean, double deviation)
    {
        switch (clrType.Name)
        {
            case "Int32": return faker.Random.GaussianInt(mean, deviation);
            case "Int64": return faker.Random.GaussianInt(mean, deviation);
            case "Double": return faker.Random.GaussianDouble(mean, deviation);
            case "Single": return faker.Random.GaussianFloat(mean, deviation);
            default:
                // Other types get a uniform draw over their whole range. The bounds are converted
                // to the target type first, so GenerateForType's unboxing casts succeed.
                return faker.GenerateForType(
                    clrType,
                    MinValue(clrType).ConvertToType(clrType),
                    MaxValue(clrType).ConvertToType(clrType),
                    false
                );
        }
    }
}
