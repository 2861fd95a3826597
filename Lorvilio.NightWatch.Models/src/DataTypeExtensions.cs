using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models;

/// <summary>
/// Data Type Extensions
/// </summary>
public static class DataTypeExtensions
{
	/// <summary>
	/// Number of Points attribute on a NwDataTypes
	/// </summary>
	/// <typeparam name="TEnum">Enum Name (NwDataTypes)</typeparam>
	/// <param name="value">ONW Data Type (NwDataTypes)</param>
	/// <returns>Number of points as a ushort</returns>
	public static ushort NumberOfPoints<TEnum>(this TEnum value) where TEnum : struct, IConvertible
	{
		// ToString gives the member name, so an undefined numeric value or a combined flags value
		// has no matching field and yields 0.
		var fieldInfo = typeof(TEnum).GetField(value.ToString()!);

		if (fieldInfo is null)
		{
			return 0;
		}

		// The attribute allows only one use per member, so at most one entry is found. Attributes
		// on base members are ignored.
		var attribute = (NumberOfPointsAttribute[])fieldInfo.GetCustomAttributes(typeof(NumberOfPointsAttribute), false);

		return attribute.FirstOrDefault() is NumberOfPointsAttribute number ? number.Value : (ushort)0;
	}

	/// <summary>
	/// Extension Method to return the DataCollector Type on a NwDataTypes
	/// </summary>
	/// <typeparam name="TEnum">Enum of Type NwDataTypes</typeparam>
	/// <param name="value">The NightWatch Data Types (NwDataTypes)</param>
	/// <param name="dataCollectorType">Data Collecor Type</param>
	/// <returns>The Data Collector Type as an Enumeration and the Clr Type for the proposed data type as a Tuple</returns>
	public static (DataCollectorTypes?, Type?) DataCollectorType<TEnum>(this TEnum value, DataCollectorTypes dataCollectorType) where TEnum : struct, IConvertible
	{
		var fieldInfo = typeof(TEnum).GetField(value.ToString()!);

		if (fieldInfo is null)
		{
			return (null, null);
		}

		// A field may carry several DataCollectorType attributes. Only the first one whose
		// collector matches is used, so a duplicate entry for the same collector is never read.
		var attribute = ((DataCollectorTypeAttribute[])fieldInfo.GetCustomAttributes(typeof(DataCollectorTypeAttribute), false))
			.FirstOrDefault(x => x.DataCollectorType == dataCollectorType);

		// (null, null) means the data type is not supported by that collector.
		return attribute is DataCollectorTypeAttribute number
			? (number.DataCollectorType, number.ClrType)
			: (null, null);
	}

	/// <summary>
	/// Is Numeric Value
	/// </summary>
	/// <typeparam name="TEnum">Enum Name - NwDataTypes</typeparam>
	/// <param name="value">Enum Value = NwDataTypes</param>
	/// <param name="dataCollectorType">Data Collecor Type</param>
	/// <returns>True if the data type is numeric</returns>
	public static bool IsNumeric<TEnum>(this TEnum value, DataCollectorTypes dataCollectorType) where TEnum : struct, IConvertible
	{
		// When the type is unknown or the collector does not support it, IsVariant is null. A null
		// is counted as not variant, so this returns true.
		return !value.IsVariant(dataCollectorType).GetValueOrDefault();
	}

	/// <summary>
	/// Is Data Variant
	/// </summary>
	/// <typeparam name="TEnum">Enum Name - NwDataTypes</typeparam>
	/// <param name="value">Enum Value = NwDataTypes</param>
	/// <param name="dataCollectorType">Data Collecor Type</param>
	/// <returns>True if the data type is Variant</returns>
	public static bool? IsVariant<TEnum>(this TEnum value, DataCollectorTypes dataCollectorType) where TEnum : struct, IConvertible
	{
		var fieldInfo = typeof(TEnum).GetField(value.ToString()!);

		if (fieldInfo is null)
		{
			return null;
		}

		// The lookup rule is the same as DataCollectorType: the first attribute matching the
		// collector wins.
		var attribute = ((DataCollectorTypeAttribute[])fieldInfo.GetCustomAttributes(typeof(DataCollectorTypeAttribute), false))
			.FirstOrDefault(x => x.DataCollectorType == dataCollectorType);

		return attribute is DataCollectorTypeAttribute number
			? number.IsVariant
			: null;
	}

	/// <summary>
	/// Is valid Data Collector type for a data type
	/// </summary>
	/// <param name="type">DataCollector Type</param>
	/// <param name="dataType">NightWatch Data Type</param>
	/// <returns>True if valid</returns>
	public static bool IsValidDataType(this DataCollectorTypes type, NwDataTypes dataType)
	{
		// Every NwDataTypes member is scanned, so a type counts as valid only when one of its
		// attributes names this collector.
		var nwTypes = Enum.GetValues(typeof(NwDataTypes))
			.Cast<NwDataTypes>().Select(ev => new
			{
				ev,
				dv = ev.DataCollectorType(type),
			})
			.Where(a => a.dv.Item1 == type)
			.Select(a => a.ev).ToList();

		return nwTypes.Contains(dataType);
	}

	/// <summary>
	/// Data Collector Type Category
	/// </summary>
	/// <param name="dataCollectorType">Data Collecor Type</param>
	/// <returns>The Data Type Category as an enum</returns>
	public static NwDataTypeCategories DataCollectorTypeCategory<TEnum>(this TEnum value, DataCollectorTypes dataCollectorType) where TEnum : struct, IConvertible
	{
		var fieldInfo = typeof(TEnum).GetField(value.ToString()!);

		if (fieldInfo is null)
		{
			return NwDataTypeCategories.None;
		}

		var attribute = ((DataCollectorTypeAttribute[])fieldInfo.GetCustomAttributes(typeof(DataCollectorTypeAttribute), false))
			.FirstOrDefault(x => x.DataCollectorType == dataCollectorType);

		// None covers both an unknown enum value and a collector that is absent from the type's
		// attributes.
		return attribute is not null ? attribute.Category : NwDataTypeCategories.None;
	}

	/// <summary>
	/// Get DataCollector Type Dependent Properties
	/// </summary>
	/// <param name="dataCollectorType">DataCollector Type</param>
	/// <returns>List of DataCollector Type Specific Properties</returns>
	public static List<string> GetDataCollectorTypeSpecificProps(this DataCollectorTypes dataCollectorType, Type type)
	{
		// Only public properties with a setter are considered. A property is listed when any of
		// its DataCollectorProperty attributes names this collector.
		return type.GetProperties()
			.Where(x => x.CanWrite)
			.Select(prop => new { prop, attr = prop.GetCustomAttributes<DataCollectorPropertyAttribute>(true) })
			.Where(a => a.attr?.Any(r => r.DataCollectorType == dataCollectorType) == true)
			.Select(a => a.prop.Name).ToList();
	}

	/// <summary>
	/// Get DataCollector Type Non-Dependent Properties
	/// </summary>
	/// <param name="type">Data Collector Type</param>
	/// <returns>List of properties not specific to the DataCollector Type</returns>
	public static List<string> GetNonDataCollectorTypeSpecificProps(this Type type)
	{
		// These are settable properties with no DataCollectorProperty attribute at all, whatever
		// collector is in use. Together with the method above, this splits a type's settable
		// properties.
		return type.GetProperties()
			.Where(x => x.CanWrite)
			.Select(prop => new { prop, attr = prop.GetCustomAttributes<DataCollectorPropertyAttribute>(true).ToList() })
			.Where(a => a.attr.Count == 0)
			.Select(a => a.prop.Name).ToList();
	}

	/// <summary>
	/// Get all data types for a datacollector type
	/// </summary>
	public static List<NwDataTypes> GetDataTypes(this DataCollectorTypes type)
	{
		// The result follows enum declaration order. It is empty when no member is tagged for this
		// collector.
		return Enum.GetValues(typeof(NwDataTypes))
			.Cast<NwDataTypes>().Select(ev => new
			{
				ev,
				dv = ev.DataCollectorType(type),
			})
			.Where(a => a.dv.Item1 == type)
			.Select(a => a.ev).ToList();
	}

	/// <summary>
	/// Get Min Max Values
	/// </summary>
	public static (object?, object?) GetMinMax<TEnum>(this TEnum value, DataCollectorTypes dataCollectorType)
		where TEnum : struct, IConvertible
	{
		var fieldInfo = typeof(TEnum).GetField(value.ToString()!);

		if (fieldInfo is null)
		{
			return (null, null);
		}

		var attribute = ((DataCollectorTypeAttribute[])fieldInfo.GetCustomAttributes(typeof(DataCollectorTypeAttribute), false))
			.FirstOrDefault(x => x.DataCollectorType == dataCollectorType);

		if (attribute is null)
		{
			return (null, null);
		}

		// The limits come from the type's public static MinValue and MaxValue fields, returned
		// boxed. For example, int gives (int.MinValue, int.MaxValue). A type without these fields,
		// such as string, gives null.
		var minValue = attribute.ClrType!.GetField("MinValue")?.GetValue(null) ?? null;
		var maxValue = attribute.ClrType!.GetField("MaxValue")?.GetValue(null) ?? null;

		return (minValue, maxValue);
	}
}
