using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.NightWatch.Models;

/// <summary>
/// Extension methods supporting <see cref="ReadingAlertStatusResultSurrogate"/>.
/// </summary>
public static partial class AlertReadingResultExtenions
{
	/// <summary>
	/// Serializes a set of <see cref="List{ReadingAlertStatusResultSurrogate}">collection</see> 
	/// of <see cref="ReadingAlertStatusResultSurrogate">messages</see> into a dictionary.
	/// Each key-value pair represents a <see cref="NwSinkReadingAlertPayloadDescriptor"/> and a 
	/// JSON serialized message. The dictionary, in this case, would have a number of keys equal 
	/// to the number of <paramref name="payload" />
	/// </summary>
	/// <param name="payload">The collection of messages whose pairs are to be serialized.</param>
	/// <returns>Dictionary that holds indexed serialized messages.</returns>
	public static Dictionary<NwSinkReadingAlertPayloadDescriptor, string> SerializeAs_PerAlertMessage(this List<ReadingAlertStatusResultSurrogate> payload)
	{
		// A null list gives null rather than an empty dictionary. Each alert becomes its own
		// entry, keyed by device, unit and alert. If two descriptors compare equal, ToDictionary
		// throws instead of overwriting.
		return payload?.ToDictionary(
			v => new NwSinkReadingAlertPayloadDescriptor(
				v.DeviceUid,
				v.UnitUid,
				v.AlertUid,
				AlertPublishTypes.PerAlertMessage.GetCode()),
			s => s.SerializeAsJson());
	}


	/// <summary>
	/// Serializes a set of <see cref="List{ReadingAlertStatusResultSurrogate}">collection</see> 
	/// of <see cref="ReadingAlertStatusResultSurrogate">messages</see> into a dictionary, where 
	/// the collection of messages is first grouped by <see cref="ReadingAlertStatusResultSurrogate.DeviceUid"/> and 
	/// then <see cref="ReadingAlertStatusResultSurrogate.UnitUid"/> and then serialized as a JSON array.
	/// Each key-value pair represents a <see cref="NwSinkReadingAlertPayloadDescriptor"/> and a 
	/// JSON serialized message. The dictionary, in this case, would have a number of keys equal 
	/// to the number of groupings which should be a lot less than the number of <paramref name="payload" />
	/// </summary>
	/// <param name="payload">The collection of messages whose pairs are to be grouped, then serialized.</param>
	/// <returns>Dictionary that holds indexed serialized messages.</returns>
	public static Dictionary<NwSinkReadingAlertPayloadDescriptor, string> SerializeAs_GroupedByDevice(
		this List<ReadingAlertStatusResultSurrogate> payload)
	{
		// Null input passes straight through as null, the same as the per-alert overload.
		if (payload is null)
			return null;

		// The anonymous key compares by value, so alerts that share both DeviceUid and UnitUid
		// land in one group. For example, five alerts spread over two units of one device give two
		// groups.
		var groupedResults = payload.GroupBy(x => new
		{
			x.DeviceUid,
			x.UnitUid
		})
			.Select(g => new
			{
				g.Key,
				Alerts = g.ToList()
			})
			.Where(x => x.Alerts.Count > 0)
			.ToList();

		// An empty input list also gives null here, not an empty dictionary, so callers must check
		// for null in both cases.
		if (!(groupedResults.Count > 0))
			return null;

		// The alert slot of the descriptor is left at its default because the entry stands for the
		// whole group, and its value is a JSON array of that group's alerts.
		var result = groupedResults.ToDictionary(
			gd => new NwSinkReadingAlertPayloadDescriptor(
				gd.Key.DeviceUid,
				gd.Key.UnitUid,
				default,
				AlertPublishTypes.GroupedByUnitMessages.GetCode()),
			gd => gd.Alerts.SerializeAsJson()
		);

		return result;
	}
}
