using System;
using System.Linq.Expressions;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models;
/// <summary>
/// Number of Data Points Attribute
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
public class NumberOfPointsAttribute : Attribute
{
	/// <summary>
	/// The value of the attribute
	/// </summary>
	public ushort Value { get; set; }

	/// <summary>
	/// Constructor for the NumberOfPointsAttribute
	/// </summary>
	/// <param name="value">Number of Simulator Data Points</param>
	public NumberOfPointsAttribute(ushort value)
	{
		// A type tagged with no NumberOfPoints attribute reports zero points rather than failing,
		// because the lookup helpers fall back to 0.
		Value = value;
	}
}

/// <summary>
/// Data Collector Type Attribute
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
public class DataCollectorTypeAttribute : Attribute
{
	/// <summary>
	/// The Data Collector Type
	/// </summary>
	public DataCollectorTypes DataCollectorType { get; set; }

	/// <summary>
	/// The Data Type as represented in C#
	/// </summary>
	[JsonIgnore]
	public Type? ClrType { get; set; }

	/// <summary>
	/// Category of Data Type
	/// </summary>
	public NwDataTypeCategories Category;

	/// <summary>
	/// Is Variant? Variant Values = true, Absolute Values = false
	/// </summary>
	public bool IsVariant { get; set; }
}

/// <summary>
/// DataCollector Specific Property Attribute
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = false)]
public class DataCollectorPropertyAttribute : Attribute
{
	/// <summary>
	/// The Data Collector Type
	/// </summary>
	public DataCollectorTypes DataCollectorType { get; set; }
}
