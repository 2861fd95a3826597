namespace Lorvilio.NightWatch.Models;

/// <summary>
/// Stress test set-up: replaces the loaded config with generated simulated devices
/// (DataCollectorConfig.PrepareForStressTest).
/// </summary>
public class StressTestSettings
{
    public bool Enabled { get; set; }

    public int SimulationMilliseconds { get; set; }

    public int StressTestDurationInSeconds { get; set; }

    public int DeviceCount { get; set; }

    public int DataProcessTasksPerDevice { get; set; }

    public int ReadingPerDevice { get; set; }
}
