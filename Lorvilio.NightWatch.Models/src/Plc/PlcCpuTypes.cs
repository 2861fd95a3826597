namespace Lorvilio.NightWatch.Models.Plc
{
    /// <summary>
    /// PLC CPU types - these are presented in offset database.
    /// </summary>
    public enum PlcCpuTypes
    {
        /// <summary>
        /// LOGO
        /// </summary>
        S7200 = 0,
        /// <summary>
        /// S7 - 300
        /// </summary>
        S7300 = 10,
        /// <summary>
        /// S7 - 400
        /// </summary>
        S7400 = 20,
        /// <summary>
        /// S7 - 1200
        /// </summary>
        S71200 = 30,
        /// <summary>
        /// S7 - 1500
        /// </summary>
        S71500 = 40,
    }
}
