using System;

namespace Lorvilio.NightWatch.DataCollector.OpcUa
{
    /// <summary>
    /// Subclasses the OPC UA client MonitoredItem so each subscribed node carries the unit and
    /// signal type for matching readings to stored records.
    /// </summary>
    public class NwMonitoredItem : Opc.Ua.Client.MonitoredItem
    {
        /// <summary>
        /// This prop represents the UNIT_UID in database
        /// </summary>
        public Guid UnitUid { get; set; }
        /// <summary>
        /// This prop represents the SignalType in database
        /// </summary>
        public string? SignalType { get; set; }
    }
}
