/*
 * Turns the readings of a DataReadingResult into unit models, one per distinct tenant, instance,
 * config, device and unit uid. The first reading of each unit supplies its name and external ids.
 * CreateHierarchy also attaches each unit's reading definitions via MesReadingDefModel.Create and
 * can be limited to one device, and MesDeviceModelFactory uses it to build a device's unit list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvilio.NightWatch.Models.Events;

namespace Lorvilio.NightWatch.Models.Mes;

public class MesUnitModel
{
    public Guid TenantId { get; set; }
    public Guid InstanceId { get; set; }
    public Guid ConfigUid { get; set; }
    public Guid Uid { get; set; }
    public Guid DeviceUid { get; set; }
    public string Name { get; set; }
    public string? ExternalId { get; set; }
    public string? ExternalGroupCode { get; set; }
}

public class MesUnitModelHierarchy : MesUnitModel
{
    public List<MesReadingDefModel> ReadingDefs { get; set; }
}

public static class MesUnitModelFactory
{
    /// <summary>
    /// Readings must be non-null. Example: three readings on unit U of device D plus one on unit V
    /// give two models, U then V, in first-seen order.
    /// </summary>
    public static List<MesUnitModel> Create(DataReadingResult dataReadingResult) =>
        dataReadingResult
            .Readings.Select(r => new MesUnitModel()
            {
                TenantId = dataReadingResult.TenantId,
                InstanceId = dataReadingResult.InstanceId,
                ConfigUid = dataReadingResult.ConfigUid,
                Uid = r.UnitUid,
                Name = r.UnitName,
                ExternalId = r.UnitExternalId,
                ExternalGroupCode = r.UnitExternalGroupCode,
                DeviceUid = r.DeviceUid,
            })
            .DistinctBy(r => new
            {
                r.TenantId,
                r.InstanceId,
                r.ConfigUid,
                r.DeviceUid,
                r.Uid,
            })
            .ToList();

    /// <summary>
    /// ReadingDefs is built for every reading before the device filter and DistinctBy run. Each
    /// build scans all readings of the result and matches on unit uid alone, so it can include
    /// definitions reported under other devices that share that unit uid.
    /// </summary>
    public static List<MesUnitModelHierarchy> CreateHierarchy(
        DataReadingResult dataReadingResult,
        Guid? deviceUid = null
    ) =>
        dataReadingResult
            .Readings.Select(r => new MesUnitModelHierarchy()
            {
                TenantId = dataReadingResult.TenantId,
                InstanceId = dataReadingResult.InstanceId,
                ConfigUid = dataReadingResult.ConfigUid,
                Uid = r.UnitUid,
                Name = r.UnitName,
                ExternalId = r.UnitExternalId,
                ExternalGroupCode = r.UnitExternalGroupCode,
                DeviceUid = r.DeviceUid,
                ReadingDefs = MesReadingDefModel.Create(dataReadingResult, r.UnitUid),
            })
            .Where(x => deviceUid is null || (x.DeviceUid == deviceUid))
            .DistinctBy(r => new
            {
                r.TenantId,
                r.InstanceId,
                r.ConfigUid,
                r.DeviceUid,
                r.Uid,
            })
            .ToList();
}
