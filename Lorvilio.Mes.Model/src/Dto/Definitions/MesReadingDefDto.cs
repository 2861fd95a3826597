/*
 * Builds MesReadingDefDto rows from three sources: a single MesReadingDefModel, a
 * DataReadingResult payload, or a whole DataCollectorConfig. Each factory copies the identity
 * fields (tenant, instance, config and external ids) and the definition's own fields. It lifts
 * SignalType, SignalCategory and ExcludeFromOee out of ExtraProps. It stamps InsertedOn from
 * NwTimeService.UtcNow at build time instead of taking it from the source. The payload path folds
 * duplicates into one row per key, while the config path emits one row for every definition found
 * in its nested hierarchy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Mes;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.Model.Dto.Definitions
{
    public class MesReadingDefDto : MesBaseDefinitionDto
    {
        /// <summary>
        /// Nullable here while UnitUid is required; the config factory below always fills it from
        /// the device that owns the unit.
        /// </summary>
        public Guid? DeviceUid { get; set; }

        public Guid UnitUid { get; set; }

        public string Name { get; set; }

        public string DisplayText { get; set; }

        public Guid Uid { get; set; }

        public string MeasurementUnit { get; set; }

        public string SignalType { get; set; }

        public string SignalCategory { get; set; }

        public bool? ExcludeFromOee { get; set; }

        /// <summary>
        /// Every factory below sets this to the build time; it is never copied from the source.
        /// </summary>
        public DateTimeOffset InsertedOn { get; set; }

        /// <summary>
        /// Copies the model field by field, mapping the model's DispayText to DisplayText.
        /// model.ExtraProps must be non-null, because its three properties are read directly.
        /// </summary>
        public static MesReadingDefDto Create(MesReadingDefModel model)
        {
            return new MesReadingDefDto()
            {
                TenantId = model.TenantId,
                InstanceId = model.InstanceId,
                ConfigUid = model.ConfigUid,
                ExternalId = model.ExternalId,
                ExternalGroupCode = model.ExternalGroupCode,
                UnitUid = model.UnitUid,
                DeviceUid = model.DeviceUid,
                Name = model.Name,
                DisplayText = model.DispayText,
                Uid = model.Uid,
                MeasurementUnit = model.MeasurementUnit,
                SignalType = model.ExtraProps.SignalType,
                SignalCategory = model.ExtraProps.SignalCategory,
                ExcludeFromOee = model.ExtraProps.ExcludeFromOee,
                InsertedOn = NwTimeService.UtcNow
            };
        }

        /// <summary>
        /// Turns a reading payload into one DTO per distinct reading definition key. The query
        /// stays lazy and only runs when the final ToList executes.
        /// </summary>
        public static List<MesReadingDefDto> Create(DataReadingResult payload)
        {
            // Each reading is paired with every one of its values, so a reading with three values
            // yields three identical models. The where clause tests the whole reading's Values
            // rather than the paired value, so it only drops readings whose values are empty or
            // all null. Example: reading A with values [5, null, 7] gives three rows, and reading
            // B with [null] gives none. The grouping below folds A back to one row.
            IEnumerable<MesReadingDefModel> dataItemsOnDb = (from d in
                                                    payload.Readings.SelectMany(rd => rd.Values, (rd, v) => new
                                                    {
                                                        rd,
                                                        v
                                                    })
                                                    where d.rd.Values.Count(x => x != null) > 0
                                                    select new MesReadingDefModel
                                                    {
                                                        TenantId = payload.TenantId,
                                                        InstanceId = payload.InstanceId,
                                                        ConfigUid = payload.ConfigUid,
                                                        UnitUid = d.rd.UnitUid,
                                                        DeviceUid = d.rd.DeviceUid,
                                                        Uid = d.rd.ReadingDefUid,
                                                        Name = d.rd.ReadingDefinitionName,
                                                        DispayText = d.rd.ReadingDefinitionDispayText,
                                                        ExternalId = d.rd.ReadingDefinitionExternalId,
                                                        ExternalGroupCode = d.rd.ReadingDefExternalGroupCode,
                                                        ExtraProps = d.rd.ReadingDefExtraProps,
                                                        MeasurementUnit = d.rd.MeasurementUnit
                                                    }
                                                into x
                                                group x by new
                                                {
                                                    // The key is tenant, instance, config, unit and
                                                    // reading definition Uid. DeviceUid, names and
                                                    // ExtraProps are not part of it. When two readings
                                                    // share a key but differ in those fields, First
                                                    // keeps the one that appears earliest in the
                                                    // payload, since LINQ grouping preserves source
                                                    // order.
                                                    x.TenantId,
                                                    x.InstanceId,
                                                    x.ConfigUid,
                                                    x.UnitUid,
                                                    x.Uid
                                                } into g
                                                select g.First());

            // Each surviving model's ExtraProps is read directly, so a reading whose
            // ReadingDefExtraProps is null throws here once ToList runs the query.
            return dataItemsOnDb.Select(x => new MesReadingDefDto
            {
                TenantId = x.TenantId,
                InstanceId = x.InstanceId,
                ConfigUid = x.ConfigUid,
                ExternalId = x.ExternalId,
                ExternalGroupCode = x.ExternalGroupCode,
                DeviceUid = x.DeviceUid,
                UnitUid = x.UnitUid,
                Name = x.Name,
                DisplayText = x.DispayText,
                Uid = x.Uid,
                MeasurementUnit = x.MeasurementUnit,
                SignalType = x.ExtraProps.SignalType,
                SignalCategory = x.ExtraProps.SignalCategory,
                ExcludeFromOee = x.ExtraProps.ExcludeFromOee,
                InsertedOn = NwTimeService.UtcNow,
            }).ToList();
        }

        /// <summary>
        /// Lists every reading definition in a collector configuration, one DTO per definition per
        /// unit, with no deduplication. A definition listed under two units yields two rows.
        /// </summary>
        public static List<MesReadingDefDto> Create(DataCollectorConfig config)
        {
            // Walks DeviceGroups, Devices, UnitGroups, Units and ReadingDefinitions in that order,
            // keeping the device and unit each definition sits under. d.d.d.d unwinds the nested
            // anonymous pairs back to the Device. A definition without a MeasurementUnit gets an
            // empty string instead of null.
            IEnumerable<(Device Device, Unit Unit, ReadingDefinition ReadingDef, string MeasurementUnit)> dataItemsOnDb = (from d in
                                                                    config.DeviceGroups.SelectMany(dg => dg.Devices,
                                                                        (dg, d) => new
                                                                        {
                                                                            dg,
                                                                            d
                                                                        }).SelectMany(d => d.d.UnitGroups,
                                                                       (d, ug) => new
                                                                       {
                                                                           d,
                                                                           ug
                                                                       }).SelectMany(d => d.ug.Units,
                                                                      (d, u) => new
                                                                      {
                                                                          d,
                                                                          u
                                                                      }).SelectMany(d => d.u.ReadingDefinitions,
                                                                       (d, rd) => new
                                                                       {
                                                                           Device = d.d.d.d,
                                                                           Unit = d.u,
                                                                           rd,
                                                                           mu = rd?.MeasurementUnit ?? string.Empty
                                                                       })
                                                         select (d.Device, d.Unit, d.rd, d.mu));

            // Tenant, instance and ConfigUid come from the config itself, so every row in the list
            // shares them; ConfigUid takes the config's Uid.
            return dataItemsOnDb.Select(x => new MesReadingDefDto
            {
                TenantId = config.TenantId,
                InstanceId = config.InstanceId,
                ConfigUid = config.Uid,
                ExternalId = x.ReadingDef.ExternalId,
                ExternalGroupCode = x.ReadingDef.ExternalGroupCode,
                DeviceUid = x.Device.Uid,
                UnitUid = x.Unit.Uid,
                Name = x.ReadingDef.Name,
                DisplayText = x.ReadingDef.DisplayText,
                Uid = x.ReadingDef.Uid,
                MeasurementUnit = x.MeasurementUnit,
                SignalType = x.ReadingDef.ExtraProps.SignalType,
                SignalCategory = x.ReadingDef.ExtraProps.SignalCategory,
                ExcludeFromOee = x.ReadingDef.ExtraProps.ExcludeFromOee,
                InsertedOn = NwTimeService.UtcNow,
            }).ToList();
        }
		}
}
