namespace Lorvilio.NightWatch.Models.Sinks
{
    /// <summary>
    /// How readings are shaped into sink messages. The Code identifies the shape in topic, queue
    /// and key names.
    /// </summary>
    public enum ReadingPublishTypes
    {
        /// <summary>
        /// One message per device, readings as collected.
        /// </summary>
        [Code("device_asis")]
        Device_AsIs = 0,
        /// <summary>
        /// One message per device, readings as flat name/value pairs.
        /// </summary>
        [Code("device_flat")]
        Device_Flat = 10,
        /// <summary>
        /// One message per device, readings grouped by unit.
        /// </summary>
        [Code("device_grouped_byunit")]
        Device_GroupedByUnit = 20,
        /// <summary>
        /// One message per unit, readings as collected.
        /// </summary>
        [Code("unit_asis")]
        Unit_AsIs = 30,
        /// <summary>
        /// One message per unit, readings as flat name/value pairs.
        /// </summary>
        [Code("unit_flat")]
        Unit_Flat = 40,
    }
}
