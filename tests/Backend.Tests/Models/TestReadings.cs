/*
 * Builds numeric readings and reading batches for the model tests. Every reading and batch shares
 * one device, unit and tenant, fixed once per process, so readings from separate calls belong to
 * the same unit.
 */
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;

namespace Backend.Tests.Models;

internal static class TestReadings
{
    public static readonly Guid Device = Guid.NewGuid();
    public static readonly Guid Unit = Guid.NewGuid();
    public static readonly Guid Tenant = Guid.NewGuid();

    /// <summary>
    /// When no props are given, a default ReadingDefinitionExtraProps is set rather than null; a
    /// test that needs null clears it afterwards.
    /// </summary>
    public static NumericReading Numeric(Guid readingDefUid, string name, double value, ReadingDefinitionExtraProps props = null)
    {
        var reading = new NumericReading(Device, Unit, "unit", readingDefUid, "", NwDataTypes.Double, DateTimeOffset.UtcNow)
        {
            ReadingDefinitionName = name,
            ReadingDefExtraProps = props ?? new ReadingDefinitionExtraProps(),
        };
        reading.Values.Add(new NumericReadingValue(readingDefUid, value));
        return reading;
    }

    /// <summary>
    /// TenantId and DeviceUid match the shared values used by Numeric.
    /// </summary>
    public static DataReadingResult Result(params DataReading[] readings)
        => new("1.0.0") { TenantId = Tenant, DeviceUid = Device, Readings = readings.ToList() };
}
