/*
 * Builds flat and nested device models from a DataReadingResult. Create copies only the device
 * identity fields. CreateHierarchy adds the device's units, each carrying its reading definitions,
 * by delegating to MesUnitModelFactory.CreateHierarchy. Nothing is cached, so each call rebuilds
 * the whole tree from the result's readings.
 */
using System;
using System.Collections.Generic;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;

namespace Lorvilio.NightWatch.Models.Mes;

public class MesDeviceModel
{
    /// <summary>
    /// These properties are init-only, so a device model can't change after its object initializer
    /// has run.
    /// </summary>
    public Guid TenantId { get; init; }
    public Guid InstanceId { get; init; }
    public Guid ConfigUid { get; init; }
    public Guid Uid { get; init; }
    public DataCollectorTypes DataCollectorType { get; init; }
    public string Name { get; init; }
    public string? DisplayText { get; init; }
    public string? ExternalId { get; init; }
    public string? ExternalGroupCode { get; init; }
}

public class MesDeviceModelHierarchy : MesDeviceModel
{
    /// <summary>
    /// Unlike the inherited identity properties, this is settable, and it stays null until
    /// assigned.
    /// </summary>
    public List<MesUnitModelHierarchy> Units { get; set; }
}

public static class MesDeviceModelFactory
{
    public static MesDeviceModel Create(DataReadingResult dataReadingResult) =>
        new()
        {
            TenantId = dataReadingResult.TenantId,
            InstanceId = dataReadingResult.InstanceId,
            ConfigUid = dataReadingResult.ConfigUid,
            Uid = dataReadingResult.DeviceUid,
            DataCollectorType = dataReadingResult.DataCollectorType,
            Name = dataReadingResult.DeviceName,
            DisplayText = dataReadingResult.DeviceDisplayText,
            ExternalId = dataReadingResult.DeviceExternalId,
            ExternalGroupCode = dataReadingResult.DeviceExternalGroupCode,
        };

    /// <summary>
    /// Passing DeviceUid keeps only the units whose readings belong to this device, so readings
    /// from other devices in the same result are left out of Units.
    /// </summary>
    public static MesDeviceModelHierarchy CreateHierarchy(
        DataReadingResult dataReadingResult
    ) =>
        new MesDeviceModelHierarchy()
        {
            TenantId = dataReadingResult.TenantId,
            InstanceId = dataReadingResult.InstanceId,
            ConfigUid = dataReadingResult.ConfigUid,
            Uid = dataReadingResult.DeviceUid,
            DataCollectorType = dataReadingResult.DataCollectorType,
            Name = dataReadingResult.DeviceName,
            DisplayText = dataReadingResult.DeviceDisplayText,
            ExternalId = dataReadingResult.DeviceExternalId,
            ExternalGroupCode = dataReadingResult.DeviceExternalGroupCode,
            Units = MesUnitModelFactory.CreateHierarchy(
                dataReadingResult,
                dataReadingResult.DeviceUid
            ),
        };
}
