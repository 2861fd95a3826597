using Microsoft.EntityFrameworkCore;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Lorvilio.NightWatch.Data.Entities
{
    /// <summary>
    /// Represents the data logged from device for a given reading definition at a given point in time and for a given index.
    /// </summary>
    [Table("lorvilio_nightwatch_data_guid")]
    public class NwDataGuidEntity : NwBaseData
    {
        /// <summary>
        /// Data logged from device for a given reading definition at a given point in time and for a given index (if any).
        /// </summary>
        [Column("value")]
        public Guid? Value { get; set; }
    }
}
