namespace Lorvilio.NightWatch.Models.LibPlc
{
    /// <summary>
    /// LibPlc PLC types.
    /// </summary>
    public enum LibPlcTypes
    {
        /// <summary>
        /// ControlLogix32
        /// </summary>
        ControlLogix = 0,
        /// <summary>
        /// Plc5 Class16, Class32
        /// </summary>
        Plc5 = 1,
        /// <summary>
        /// Slc Class 16, Class32
        /// </summary>
        Slc500 = 2,
        /// <summary>
        /// LogixPccc32
        /// </summary>
        LogixPccc = 3,
        /// <summary>
        /// Micro800
        /// </summary>
        Micro800 = 4,
        /// <summary>
        /// MicroLogix
        /// </summary>
        MicroLogix = 5,
        /// <summary>
        /// Omron TCP or UDP
        /// </summary>
        Omron = 6
    }
}
