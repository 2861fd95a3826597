/*
 * Maps one row of lorvilio_mes_reading_def: a named signal of a unit, optionally tied to a device.
 * It holds a measurement unit, the signal type and category, an insert time and an OEE exclusion
 * flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Lorvilio.Mes.Entities.Entities;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.Mes.Entities
{
    [Table("lorvilio_mes_reading_def")]
    public class MesReadingDefEntity : MesBaseDefinition
    {
        /// <summary>
        /// DeviceUid may be null while UnitUid is required, so a reading definition can exist
        /// without a device.
        /// </summary>
        [Column("device_uid")]
        public Guid? DeviceUid { get; set; }

        [Column("unit_uid")]
        public Guid UnitUid { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("display_text")]
        public string DisplayText { get; set; }

        [Column("uid")]
        public Guid Uid { get; set; }

        /// <summary>
        /// The column name si_unit differs from the property name, so raw SQL must use si_unit.
        /// </summary>
        [Column("si_unit")]
        public string MeasurementUnit { get; set; }

        [Column("inserted_on")]
        public DateTimeOffset InsertedOn { get; set; }

        [Column("signal_type")]
        public string SignalType { get; set; }

        [Column("signal_category")]
        public string SignalCategory { get; set; }

        [Column("exclude_from_oee")]
        public bool? ExcludeFromOee { get; set; }
    }
}
