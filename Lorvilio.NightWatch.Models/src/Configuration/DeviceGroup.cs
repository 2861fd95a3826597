/*
 * Groups devices under one name. A new group starts with one device named "Default", and its count
 * and reading-definition list are computed on every access from the current Devices list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Lorvilio.NightWatch.Models.Brokers;

namespace Lorvilio.NightWatch.Models.Configuration
{
    public class DeviceGroup : NamedModel
    {
        /// <summary>
        /// A null Devices list gives 0 rather than throwing.
        /// </summary>
        public int DeviceCount => Devices?.Count ?? 0;

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public List<Device>? Devices { get; set; } = new List<Device>() { new Device{ Name = "Default" } };

        /// <summary>
        /// The reading definitions of the units of the group's devices.
        /// </summary>
        [JsonIgnore]
        public List<ReadingDefinition> DeclaredReadingDefinitions => Devices?.SelectMany(d => d.UnitGroups).SelectMany(g => g.Units).SelectMany(u => u.ReadingDefinitions).ToList() ?? new();

        /// <summary>
        /// Fixed type tag for this model, "device_group", in the same way as Device's "device".
        /// </summary>
        public override string type { get { return "device_group"; } }
    }
}
