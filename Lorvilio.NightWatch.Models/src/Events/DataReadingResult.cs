/*
 * Carries one device's batch of readings from a data collection, along with tenant, configuration
 * and device identity. It can also produce a copy whose reading list is rebuilt.
 */
using System;
using System.Collections.Generic;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Models.Events;

public class DataReadingResult : EventArgs
{
    public Guid TenantId { get; set; }
    public Guid InstanceId { get; set; }
    public DateTimeOffset CreatedOn { get; set; }
    public Guid ConfigUid { get; set; }
    public Guid DeviceUid { get; set; }
    public string DeviceName { get; set; }
    public DataCollectorTypes DataCollectorType { get; set; }
    public string? DeviceDisplayText { get; set; }
    public string? DeviceExternalId { get; set; }
    public string? DeviceExternalGroupCode { get; set; }
    public bool IsOnDemandDataResult { get; set; }
    public bool DeviceUsesSubscriptionModel { get; set; }
    public List<DataReading> Readings { get; set; }

    public TimeSpan? TimeZoneOffset { get; set; }
    public string? Version { get; set; }
    public int? VersionNo
    {
        get
        {
            // When Version can't be parsed, VersionNo is null rather than zero.
            if (!VersionNumber.TryParse(Version, out var number))
            {
                return default;
            }

            return (int?)number;
        }
    }
    public bool IsSimulation { get; set; } = false;

    public DataReadingResult() { }

    public DataReadingResult(string version) => Version = version;

    /// <summary>
    /// A copy whose readings (and their value lists) are copies too.
    /// </summary>
    public DataReadingResult Copy()
    {
        // MemberwiseClone copies every field by reference, so Readings is the only member
        // replaced. A null Readings stays null, and null entries stay null in the new list.
        var copy = (DataReadingResult)MemberwiseClone();
        copy.Readings = Readings?.Select(r => r?.Copy()).ToList();
        return copy;
    }
}
