using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.Models;
/// <summary>
/// Extension methods supporting <see cref="DeviceAlertStatusResultSurrogate"/>.
/// </summary>
public static partial class AlertReadingResultExtenions
{
	/// <summary>
	/// Serializes a set of <see cref="List{DeviceAlertStatusResultSurrogate}">collection</see> 
	/// of <see cref="DeviceAlertStatusResultSurrogate">messages</see> into a dictionary.
	/// Each key-value pair represents a <see cref="NwSinkDeviceAlertPayloadDescriptor"/> and a 
	/// JSON serialized message. The dictionary, in this case, would have a number of keys equal 
	/// to the number of <paramref name="payload" />
	/// </summary>
	/// <param name="payload">The collection of messages whose pairs are to be serialized.</param>
	/// <returns>Dictionary that holds indexed serialized messages.</returns>
	public static Dictionary<NwSinkDeviceAlertPayloadDescriptor, string> SerializeAs_PerAlertMessage(
		this List<DeviceAlertStatusResultSurrogate> payload)
	{
		// Null gives null. Each device alert becomes one entry keyed by device and alert, with no
		// unit slot. ToDictionary throws if two descriptors compare equal.
		return payload?.ToDictionary(
			v => new NwSinkDeviceAlertPayloadDescriptor(
				v.DeviceUid,
				v.AlertUid,
				AlertPublishTypes.PerAlertMessage.GetCode()),
			s => s.SerializeAsJson());
	}//- SerializeAs_PerAlertMessage

	/// <summary>
	/// Serializes a set of <see cref="List{DeviceAlertStatusResultSurrogate}">collection</see> 
	/// of <see cref="DeviceAlertStatusResultSurrogate">messages</see> into a dictionary, where 
	/// the collection of messages is first grouped by <see cref="DeviceAlertStatusResultSurrogate.DeviceUid"/> then 
	/// serialized as a JSON array. Each key-value pair represents a 
	/// <see cref="NwSinkDeviceAlertPayloadDescriptor"/> and a 
	/// JSON serialized message. The dictionary, in this case, would have a number of keys equal 
	/// to the number of groupings which should be a lot less than the number of <paramref name="payload" />
	/// </summary>
	/// <param name="payload">The collection of messages whose pairs are to be grouped, then serialized.</param>
	/// <returns>Dictionary that holds indexed serialized messages.</returns>
	public static Dictionary<NwSinkDeviceAlertPayloadDescriptor, string> SerializeAs_GroupedByParent(
		this List<DeviceAlertStatusResultSurrogate> payload)
	{
		// Null input passes through unchanged, so callers get null for a null list and for an
		// empty one alike.
		if (payload is null)
			return null;

		// Grouping is by device only, so every alert of one device goes into a single JSON array.
		// For example, seven alerts across three devices give three entries.
		var groupedResults = payload.GroupBy(x => new
		{
			x.DeviceUid
		})
			.Select(g => new
			{
				g.Key,
				Alerts = g.ToList()
			})
			.Where(x => x.Alerts.Count > 0)
			.ToList();

		// An empty list returns null rather than an empty dictionary.
		if (!(groupedResults.Count > 0))
			return null;

		// The alert slot is left at its default because each entry covers all alerts of one
		// device.
		var result = groupedResults.ToDictionary(
			gd => new NwSinkDeviceAlertPayloadDescriptor(
				gd.Key.DeviceUid,
				default,
				AlertPublishTypes.GroupedByUnitMessages.GetCode()),
			gd => gd.Alerts.SerializeAsJson()
		);

		return result;
	}//- SerializeAs_GroupedByParent
}
