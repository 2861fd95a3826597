/*
 * Maps one row of lorvilio_mes_device. It adds display text, a uid, a name, an insert time and a
 * collector type to MesBaseDefinition, and declares no sync flags or [Key] of its own.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Lorvilio.Mes.Entities.Entities;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.Mes.Entities
{
    [Table("lorvilio_mes_device")]
    public class MesDeviceEntity : MesBaseDefinition
    {
        [Column("display_text")]
        public string DisplayText { get; set; }

        [Column("uid")]
        public Guid Uid { get; set; }

        [Column("name")]
        public string Name { get; set; }

        [Column("inserted_on")]
        public DateTimeOffset InsertedOn { get; set; }

        /// <summary>
        /// Nullable enum; unless a configuration class maps it otherwise, EF Core stores it as its
        /// underlying integer.
        /// </summary>
        [Column("collector_type")]
        public DataCollectorTypes? DataCollectorType { get; set; }

        [Column("collector_type_name")]
        public string? DataCollectorTypeName { get; set; }
    }
}
