/*
 * Sixteen boolean switches. Device name, unit name, reading name, measurement unit name,
 * correlation id, version and tenant uid default on, and the remaining nine default off.
 */
namespace Lorvilio.NightWatch.Models.Sinks;

public class InfluxSinkTagConfig
{
    public bool DeviceName { get; set; } = true;
    public bool DeviceTimeZoneOffset { get; set; } = false;
    public bool DeviceExternalId { get; set; } = false;
    public bool DeviceExternalGroupCode { get; set; } = false;
    public bool UnitName { get; set; } = true;
    public bool UnitExternalId { get; set; } = false;
    public bool UnitExternalGroupCode { get; set; } = false;
    public bool ReadingName { get; set; } = true;
    public bool ReadingExternalId { get; set; } = false;
    public bool ReadingExternalGroupCode { get; set; } = false;
    public bool MeasurementUnitName { get; set; } = true;
    public bool CorrelationId { get; set; } = true;
    public bool Version { get; set; } = true;
    public bool TenantUid { get; set; } = true;
    public bool SignalType { get; set; } = false;
    public bool ExternalSignalType { get; set; } = false;
}
