using Lorvilio.NightWatch.Models.Configuration;

namespace Backend.Tests.Collectors;

/// <summary>
/// Device images of the OPC UA, S7 and LibPlc stand-ins (stubs/Opc.Ua, S7.Client, LibPlcTag). The folder variables
/// are process-wide, so all tests share one folder (the one already named, else a new temp folder) and each test
/// writes its own file name.
/// </summary>
internal static class DeviceImages
{
    private static readonly object Lock = new();

    public static void Write(string variable, string fileName, string json)
    {
        string dir;
        lock (Lock)
        {
            dir = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(dir))
            {
                dir = Directory.CreateTempSubdirectory("nw-images-").FullName;
                Environment.SetEnvironmentVariable(variable, dir);
            }
        }

        var temp = Path.Combine(dir, fileName + ".tmp");
        File.WriteAllText(temp, json);
        File.Move(temp, Path.Combine(dir, fileName), true);
    }

    /// <summary>A config of the devices, without retries.</summary>
    public static DataCollectorConfig ConfigFor(DataCollectorTypes type, params Device[] devices) => new()
    {
        Type = type,
        TenantId = Guid.NewGuid(),
        TcpRetryPolicy = new TcpRetryPolicy { RetryCount = 0 },
        DeviceGroups = new() { new() { Name = "Line", Devices = devices.ToList() } }
    };

    /// <summary>One device at 127.0.0.1:port with one unit holding the readings.</summary>
    public static Device Device(int port, params ReadingDefinition[] readings) => new()
    {
        Name = $"Device {port}",
        IpAddress = "127.0.0.1",
        PortNo = port,
        UnitGroups = new() { new() { Name = "Line", Units = new() { new() { Name = "Unit", ReadingDefinitions = readings.ToList() } } } }
    };

    public static object[] Values(Lorvilio.NightWatch.Models.Events.DataReadingResult result, string name) =>
        CollectorTestKit.Reading(result, name).Values.OrderBy(v => v.Index).Select(v => v.Value).ToArray();
}
