/*
 * Builds MesUnitDto rows, one per unit, from a MesUnitModel, a DataReadingResult payload or a
 * DataCollectorConfig. Each factory copies identity and naming fields and stamps InsertedOn from
 * NwTimeService.UtcNow at build time.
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
	public class MesUnitDto : MesBaseDefinitionDto
	{
		public Guid DeviceUid { get; set; }

		public Guid Uid { get; set; }

		public string Name { get; set; }

		public DateTimeOffset InsertedOn { get; set; }

		/// <summary>
		/// Generic so any MesUnitModel subtype can be passed; only the listed base fields are
		/// copied.
		/// </summary>
		public static MesUnitDto Create<T>(T model) where T : MesUnitModel
		{
			return new MesUnitDto
			{
				TenantId = model.TenantId,
				InstanceId = model.InstanceId,
				ConfigUid = model.ConfigUid,
				ExternalId = model.ExternalId,
				ExternalGroupCode = model.ExternalGroupCode,
				DeviceUid = model.DeviceUid,
				Uid = model.Uid,
				Name = model.Name,
				InsertedOn = NwTimeService.UtcNow
			};
		}

		public static List<MesUnitDto> Create(DataReadingResult payload)
		{
			// Pulling units out of the payload is left to MesUnitModelFactory. Each model it
			// returns maps to one DTO, in the same order.
			List<MesUnitModel> dataItemsOnDb = MesUnitModelFactory.Create(payload);

			return dataItemsOnDb.Select(x => new MesUnitDto
			{
				TenantId = x.TenantId,
				InstanceId = x.InstanceId,
				ConfigUid = x.ConfigUid,
				ExternalId = x.ExternalId,
				ExternalGroupCode = x.ExternalGroupCode,
				DeviceUid = x.DeviceUid,
				Uid = x.Uid,
				Name = x.Name,
				InsertedOn = NwTimeService.UtcNow
			}).ToList();
		}

		public static List<MesUnitDto> Create(DataCollectorConfig config)
		{
			// Flattens DeviceGroups, Devices, UnitGroups and Units, pairing each unit with the
			// device it sits under. d.d.d.d recovers that Device, whose Uid becomes DeviceUid. No
			// deduplication is done, so a unit listed twice yields two rows.
			IEnumerable<(Device Device, Unit Unit)> dataItemsOnDb = config.DeviceGroups.SelectMany(dg => dg.Devices, (dg, d) => new
						{
							dg,
							d
						}).SelectMany(d => d.d.UnitGroups, (d, ug) => new
								{
									d,
									ug
								}).SelectMany(d => d.ug.Units, (d, u) => new
										{
											d,
											u
										}).Select(d => (d.d.d.d, d.u));

			return dataItemsOnDb.Select(x => new MesUnitDto
			{
				TenantId = config.TenantId,
				InstanceId = config.InstanceId,
				ConfigUid = config.Uid,
				ExternalId = x.Unit.ExternalId,
				ExternalGroupCode = x.Unit.ExternalGroupCode,
				DeviceUid = x.Device.Uid,
				Uid = x.Unit.Uid,
				Name = x.Unit.Name,
				InsertedOn = NwTimeService.UtcNow
			}).ToList();
		}
	}
}
