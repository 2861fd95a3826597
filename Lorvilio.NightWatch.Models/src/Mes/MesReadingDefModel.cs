/*
 * Derives the distinct reading definitions that have data in a DataReadingResult, optionally
 * restricted to one unit. MesUnitModelFactory.CreateHierarchy calls it once per reading to fill
 * ReadingDefs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;

namespace Lorvilio.NightWatch.Models.Mes;

public class MesReadingDefModel
{
    public Guid TenantId { get; set; }
    public Guid InstanceId { get; set; }
    public Guid ConfigUid { get; set; }
    public Guid UnitUid { get; set; }
    public Guid DeviceUid { get; set; }
    public Guid Uid { get; set; }
    public string Name { get; set; }
    public string DispayText { get; set; }
    public string? ExternalId { get; set; }
    public string? ExternalGroupCode { get; set; }
    public string MeasurementUnit { get; set; }
    public ReadingDefinitionExtraProps? ExtraProps { get; set; }
    public bool ExcludeFromOee { get; set; }

    /// <summary>
    /// SelectMany yields one pair per value, so a reading with three values produces three
    /// identical models, which DistinctBy collapses to one by keeping the first. Readings whose
    /// values are all null are dropped, and so are readings with no values. Readings and every
    /// reading's Values must be non-null, or the enumeration throws. DeviceUid is not part of the
    /// distinct key, so two readings that share tenant, instance, config, unit and definition uid
    /// yield one model.
    /// </summary>
    public static List<MesReadingDefModel> Create(
        DataReadingResult dataReadingResult,
        Guid? unitUid = null
    ) =>
        dataReadingResult
            .Readings.SelectMany(
                rd => rd.Values,
                (rd, v) => new { rd, v }
            )
            .Where(a => a.rd.Values.Count(x => x != null) > 0)
            .Where(a => unitUid is null || (a.rd.UnitUid == unitUid))
            .Select(a => new MesReadingDefModel()
            {
                TenantId = dataReadingResult.TenantId,
                InstanceId = dataReadingResult.InstanceId,
                ConfigUid = dataReadingResult.ConfigUid,
                UnitUid = a.rd.UnitUid,
                DeviceUid = a.rd.DeviceUid,
                Uid = a.rd.ReadingDefUid,
                Name = a.rd.ReadingDefinitionName,
                DispayText = a.rd.ReadingDefinitionDispayText,
                ExternalId = a.rd.ReadingDefinitionExternalId,
                ExternalGroupCode = a.rd.ReadingDefExternalGroupCode,
                ExtraProps = a.rd.ReadingDefExtraProps,
                MeasurementUnit = a.rd.MeasurementUnit,
            })
            .DistinctBy(x => new
            {
                x.TenantId,
                x.InstanceId,
                x.ConfigUid,
                x.UnitUid,
                x.Uid,
            })
            .ToList();
}
