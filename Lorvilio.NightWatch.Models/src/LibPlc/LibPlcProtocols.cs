namespace Lorvilio.NightWatch.Models.LibPlc
{
    /// <summary>
    /// LibPlc protocol types.
    /// </summary>
    public enum LibPlcProtocols
    {
        /// <summary>
        /// Ethernet/IP for AB/CIP PLCs.
        /// </summary>
        ab_eip = 0,
        /// <summary>
        /// Modbus TCP.
        /// </summary>
        modbus_tcp = 1
    }
}
