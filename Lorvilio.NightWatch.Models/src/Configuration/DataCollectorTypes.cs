namespace Lorvilio.NightWatch.Models.Configuration
{
    /// <summary>
    /// Data collector types.
    /// </summary>
    public enum DataCollectorTypes
    {
        /// <summary>
        /// Not set; no data collector is started.
        /// </summary>
        UNKNOWN = 0,
        /// <summary>
        /// Modbus TCP
        /// </summary>
        ModbusTcp = 10,
        /// <summary>
        /// OPC UA
        /// </summary>
        OpcUA = 20,
        /// <summary>
        /// OPC DA
        /// </summary>
        OpcDA = 30,
        /// <summary>
        /// REST APIs
        /// </summary>
        IoBox = 40,
        /// <summary>
        /// Siemens S7-1200, S7-1500
        /// </summary>
        PlcS7 = 50,
        /// <summary>
        /// Serial port com.
        /// </summary>
        SerialCom = 60,
        /// <summary>
        /// LibPlc.NET for Rockwell Micro800. Allen Brandley,  ControlLogix, SLC500, PLC-5, CompactLogix collector.
        /// </summary>
        LibPlc = 70,
        /// <summary>
        /// Message brokers. MQTT, Redis, RabbitDB
        /// </summary>
        MqBroker = 80,
    }
}
