namespace Lorvilio.NightWatch.Models.Plc
{
    /// <summary>
    /// PLC data types - these are presented in offset database.
    /// </summary>
    public enum PlcDataTypes
    {
        /// <summary>
        /// None found.
        /// </summary>
        None = 0,

        /// <summary>
        /// value 'I', inputs of the S7 memory or internal PLC inputs, 1-bit only, read-only through the DigitalState.
        /// </summary>
        Input = 129,
        /// <summary>
        /// value 'Q', digital outputs of the S7 memory or internal PLC outputs, 1-bit only, read-write through the DigitalState.
        /// </summary>
        Output = 130,
        /// <summary>
        /// value 'M', standard memory - I used many times of this one, native 1-bit access, read-write through the DigitalState.
        /// </summary>
        Memory = 131,
        /// <summary>
        /// value 'DB', the special data block.
        /// </summary>
        DataBlock = 132,
        /// <summary>
        /// value 29, timers, although PLC Supported Types of DataBlock - Time and DataBlockTimer do the same thing.
        /// </summary>
        Timer = 29,
        /// <summary>
        /// value 28, counters, although PLC Supported Types of DataBlock - Time and DataBlockTimer do the same thing.
        /// </summary>
        Counter = 28,
    }
}
