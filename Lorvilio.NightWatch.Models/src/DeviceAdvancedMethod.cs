/*
 * Describes a device method by name, code and data type; in JSON the data type is written as the
 * enum name, not a number.
 */
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models
{
    public class DeviceAdvancedMethod
    {
        public string Name { get; set; }
        public string Code { get; set; }
        [JsonConverter(typeof(System.Text.Json.Serialization.JsonStringEnumConverter))]
        public NwDataTypes DataType { get; set; }
        public bool IsUtility { get; set; }
        public string Description { get; set; }
    }


}
