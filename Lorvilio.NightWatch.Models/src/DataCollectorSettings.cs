/*
 * Holds the shared settings a data collector is configured with: its config, logger, an optional
 * polling-interval override and a bounded channel capacity.
 */
using System.Collections.Concurrent;
using System.Diagnostics.CodeAnalysis;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models;

public abstract class DataCollectorSettings
{

	public DataCollectorConfig Config { get; set; }
	public INightWatchLogger Logger { get; set; }
	private int _channelCapacity = 10;
	public int ChannelCapacity {

		get => _channelCapacity;
		set
		{
			// Clamps into the range 5 to 1000, so 3 becomes 5, 2000 becomes 1000 and 50 stays 50.
			// The default of 10 skips this setter.
			if (value <= 5)
				_channelCapacity = 5;
			else if (value > 1000)
				_channelCapacity = 1000;
			else
				_channelCapacity = value;
		}
	}
	public int? DataPollingIntervalOverrideInSeconds { get; set; }
}
