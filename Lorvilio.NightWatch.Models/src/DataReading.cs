/*
 * Base type for a single reading from a device unit. The constructor fixes its identity: device,
 * unit, reading definition, data type and receive time. Optional external ids, names, timestamps
 * and flags are filled in afterwards through public setters. Values holds the reading's data
 * points. Copy produces an independent instance that can be changed on its own without touching
 * the original.
 */
using System;
using System.Collections.Generic;
using Lorvilio.NightWatch.Models.Configuration;
using System.Runtime;
using Lorvilio.NightWatch.MqBrokerMessages;

namespace Lorvilio.NightWatch.Models;

public abstract class DataReading
{
	public Guid ReadingDefUid { get; protected set; }
	public string? MeasurementUnit { get; set; }
	public Guid UnitUid { get; protected set; }
	public Guid DeviceUid { get; protected set; }
	public NwDataTypes DataType { get; protected set; }
	public DateTimeOffset ReceivedOnUtc { get; protected set; }
	/// <summary>
	/// Computed again on every access from the UTC time, using the time zone of the machine running
	/// the code.
	/// </summary>
	public DateTimeOffset ReceivedOnLocal => ReceivedOnUtc.ToLocalTime();
	public string? DeviceExternalId { get; set; }
	public string? UnitExternalId { get; set; }
	public string? ReadingDefinitionExternalId { get; set; }
	public string? DeviceExternalGroupCode { get; set; }
	public string? UnitExternalGroupCode { get; set; }
	public string? ReadingDefExternalGroupCode { get; set; }
	public string? ExternalSignalType { get; set; }
	public string UnitName { get; protected set; }
	public string? ReadingDefinitionName { get; set; }
	public string? ReadingDefinitionDispayText { get; set; }
	public DateTimeOffset? SourceUtcTimestamp { get; set; }
	public DateTimeOffset? ServerUtcTimestamp { get; set; }
	public bool? IsExpression { get; set; }
	public ReadingDefinitionExtraProps? ReadingDefExtraProps { get; set; }
	public bool UndefinedStoppagesDisabled { get; set; }
	/// <summary>
	/// True unless the extra props exist and set DoNotPublishToSinks. With no extra props, the
	/// reading can be published.
	/// </summary>
	public bool CanBePublishedToSinks => !(ReadingDefExtraProps?.DoNotPublishToSinks ?? false);
	public bool IsSimulation { get; set; }
	public NwReadingAggregations AggregationMethod { get; set; }
	/// <summary>
	/// Starts as an empty list, so a new reading never has null Values.
	/// </summary>
	public List<DataReadingValue> Values { get; protected set; } = new List<DataReadingValue>();
	public object ExtraTags;
	public DataReading(Guid deviceUid, Guid unitUid, string unitName, Guid readingDefinitionUid, string? measurementUnit, NwDataTypes dataType, DateTimeOffset receivedOn)
	{
		MeasurementUnit = measurementUnit;
		ReceivedOnUtc = receivedOn;
		DeviceUid = deviceUid;
		UnitUid = unitUid;
		DataType = dataType;
		this.ReadingDefUid = readingDefinitionUid;
		UnitName = unitName;
	}

	/// <summary>
	/// A copy with its own Values list, so clearing or refilling the copy's values leaves this
	/// reading as it is.
	/// </summary>
	public DataReading Copy()
	{
		// MemberwiseClone copies fields shallowly, so reference members such as
		// ReadingDefExtraProps and ExtraTags stay shared with the original.
		var copy = (DataReading)MemberwiseClone();
		copy.Values = Values == null ? null : new List<DataReadingValue>(Values);
		return copy;
	}
}
