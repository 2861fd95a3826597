using System.ComponentModel;

namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// The active modes of the DAD.
    /// </summary>
    public enum DataCollectionModes
    {
        /// <summary>
        /// Leverage MQTT Broker Client's ability to send
        /// an On-Demand message from a client rather than
        /// using federated broker connection (e.g. shovels and bridges)
        /// This is a STILL a PUSH operation.
        /// </summary>
        OnDemand = 0,

        /// <summary>
        /// Store and Forward to peer Broker to propagate
        /// the messages to interested parties
        /// </summary>
        Background = 1
    }

    /// <summary>
    /// Intended use for this database.
    /// <br/>
    /// <list type="bullet">
    ///     <item>
    ///     <term>MES</term>
    ///     <description>Database for back-end of core MES system</description>
    ///     </item>
    ///     <item>
    ///     <term>NightWatch</term> 
    ///     <description>
    /// Database for one or more collected devices
    ///     </description>
    ///     </item>
    /// </list>
    /// </summary>
   [Flags]
   public enum DbIntendedUses
   {
       /// <summary>
       /// None is the default value
       /// </summary>
       [Description("None")]
       None = 0,

       /// <summary>
       /// All uses
       /// </summary>
       [Description("All")]
       All = 0b_1111_1111,

       /// <summary>
       /// Database for the back-end of the core MES system
       /// </summary>
       [Description("MES Database")]
       CoreMes = 0b_0000_0001,

       /// <summary>
       /// Database for one or more collected devices
       /// </summary>
       [Description("Machine and Sensor Data Database")]
       NightWatch = 0b_0000_0010
   }

    /// <summary>
    /// Configuration Item Type describes the items in 
    /// the tree known as DataCollectorConfig
    /// </summary>
    public enum DataCollectorConfigItemTypes
    {
        /// <summary>
        /// Data Collector Config Item Type somes from the MFG-ISA95 Enterprise through Work-Center level
        /// </summary>
        [Description("Device Group")] DeviceGroup = 10,

        /// <summary>
        ///     Data Collector Config Item Type comes from the MfgIsa95 Equipment Level of A87
        /// </summary>
        [Description("Device")] Device = 20,

        /// <summary>
        /// Data Collector Config Item Type comes from the MfgIsa95 Work-Unit Level of A87
        /// </summary>
        [Description("Unit Group")] UnitGroup = 30,

        /// <summary>
        ///     Data Collector Config Item Type comes from the Unit Level of A87
        /// </summary>
        [Description("Unit")] Unit = 40,

        /// <summary>
        ///     Data Collector Config Item Type comes from the Reading Definition of A87
        /// </summary>
        [Description("Reading Definition")] ReadingDefinition = 50
    }

    /// <summary>
    ///     Data Collector Config Item Reference Types comes from the MfgIsa95 hierarchy and is used to track
    ///     the references to the original data. This is useful for extending the config, but also extending
    ///     the data collectors.
    /// </summary>
    public enum DataCollectorConfigItemRefTypes
    {
        /// <summary>
        ///     Data Collector Config Item Ref Type comes from the Enterprise Level of A87
        /// </summary>
        [Description("Equipment Class")] EquipmentClass = 10,

        /// <summary>
        ///     Data Collector Config Item Ref Type comes from the Site Level of A87
        /// </summary>
        [Description("Equipment")] Equipment = 20,

        /// <summary>
        /// Data Collector Config Item Ref Type comes from the MfgIsa95 Material-Definition-Class Level of A87
        /// </summary>
        [Description("Material Class")] MaterialClass = 30,

        /// <summary>
        ///     Data Collector Config Item Ref Type comes from the MfgIsa95 Material-Definition Level of A87
        /// </summary>
        [Description("Material Definition")] MaterialDefinition = 40,

        /// <summary>
        ///     Data Collecotor Config Item Ref Type comes from the Area Level of A87
        /// </summary>
        [Description("Area")] Area = 50,

        /// <summary>
        /// Data Collecotor Config Item Ref Type comes from the Work-Center Level of A87
        /// </summary>
        [Description("Work Center")] WorkCenter = 60,

        /// <summary>
        /// Data Collecotor Config Item Ref Type comes from the Work-Unit Level of A87
        /// </summary>
        [Description("Work Unit")] WorkUnit = 70,

        /// <summary>
        ///     Data Collecotor Config Item Ref Type comes from the Reading Definition Level of A87
        /// </summary>
        [Description("Reading Definition")] ReadingDefinition = 80
    }
}
