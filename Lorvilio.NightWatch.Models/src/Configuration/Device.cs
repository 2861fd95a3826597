/*
 * Holds the settings of one data-collection device: connection fields, protocol client configs,
 * processing, expression, simulation and alert options, plus the unit groups whose units own the
 * reading definitions. Derived read-only properties turn raw settings into effective values, such
 * as clamping the task count or dropping DiscardAllOnError while subscriptions are on. The query
 * methods flatten UnitGroups, then Units, then ReadingDefinitions to pick out variables, basic
 * expressions or cycle signals. CheckAndUpdateBulkReadMode can switch subscriptions off, which
 * changes EffectiveDiscardAllOnError. An extension method turns that effective flag into an error
 * log entry and, by default, an exception.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.Models.Alerts;
using Lorvilio.NightWatch.Models.Brokers;
using Lorvilio.NightWatch.Models.LibPlc;
using Lorvilio.NightWatch.Models.OpcUa;
using Lorvilio.NightWatch.Models.Plc;
using Lorvilio.NightWatch.Models.Simulation;

namespace Lorvilio.NightWatch.Models.Configuration
{
    /// <summary>
    /// Plain settings object with public setters; the only method that changes its own state is
    /// CheckAndUpdateBulkReadMode, and the rest only read fields or build strings.
    /// </summary>
    public class Device : NamedModel
    {
        [Category("Definition")]
        public bool Enabled { get; set; } = true;

        [Category("Connection")]
        [DisplayName("Poll Interval (ms)")]
        [Description("If subscriptions are enabled this interval is used as the expression calculation interval")]
        public int PollIntervalInMilliseconds { get; set; } = 5000;

        /// <summary>
        /// A new device starts with one group named "Default", so the LINQ queries below have a
        /// source to walk; assigning null makes UnitGroupCount report 0 but makes those queries
        /// throw.
        /// </summary>
        [Category("Unit Groups"), Browsable(false)]
        public List<UnitGroup>? UnitGroups { get; set; } = new List<UnitGroup> { new UnitGroup { Name = "Default" } };

        public override string type { get { return "device"; } }

        [Browsable(false),JsonConverter(typeof(JsonStringEnumConverter))] 
        public DataCollectorTypes DeviceType { get; set; }

        [Category("Definition")]
        [Description("Discard all data on first failed reading. Valid only for pull based device configuration")]
        public bool DiscardAllOnError { get; set; } = false;

        /// <summary>
        /// Discarding is only honoured in pull mode. With subscriptions on (the default) this is
        /// false whatever DiscardAllOnError holds; with them off it equals DiscardAllOnError. It is
        /// never null despite the nullable type.
        /// </summary>
        [Category("Definition"),JsonIgnore]
        public bool? EffectiveDiscardAllOnError => !OpcUaUseSubscriptions && this.DiscardAllOnError;

        [Category("Connection")]
        public string? IpAddress { get; set; }

        [Category("Connection")]
        public int PortNo { get; set; }

        [Category("Unit Groups")]
        [Browsable(false)]
        public int UnitGroupCount => UnitGroups?.Count ?? 0;

        [Category("Residuals")]
        public bool AddResidualsToRelatedReadings { get; set; } = true;

        [Category("Residuals")]
        public bool PublishResidualValues { get; set; } = false;

        [Category("PLC - S7")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public PlcClientConfig PlcClientConfig { get; set; } = new PlcClientConfig();

        [Category("PLC - Allen-Bradley, Rockwell, Omron")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public LibPlcClientConfig? LibPlcClientConfig { get; set; } = new LibPlcClientConfig();

        /// <summary>
        /// Backed by _useSubscriptions, which starts as true; CheckAndUpdateBulkReadMode writes
        /// through this setter.
        /// </summary>
        [Category("OPC"), DisplayName("OPC UA/DA Use Subscriptions")]
        public bool OpcUaUseSubscriptions { 
            get => _useSubscriptions; 
            set => _useSubscriptions = value; 
        }

        [Category("OPC"), DisplayName("OPC DA Update Interval")]
        public int? OpcDaUpdateRate { get; set; }

        [Category("OPC"), DisplayName("Discard Bad Quality Signals")]
        public bool DiscardBadQualitySignals { get; set; } = false;

        [Category("OPC"), DisplayName("OPC UA Client Config")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public OpcUaClientConfig? OpcUaClientConfig { get; set; } = new OpcUaClientConfig();

        [Category("Lorvilio IoT Box"), DisplayName("COM Port")]
        public string? ComPort { get; set; }

        [Category("Lorvilio IoT Box"), DisplayName("COM Port Config")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NwSerialPortConfig? SerialPortConfg { get; set; } = new NwSerialPortConfig();

        [Category("Processing")]
        public int NumberOfRawDataProcessTasks { get; set; } = 5;

        /// <summary>
        /// Clamps the configured count to the range 1 to 10: 0 or a negative value gives 1, 15
        /// gives 10, and the default 5 stays 5.
        /// </summary>
        [Browsable(false)]
        public int EffectiveNumberOfRawDataProcessTasks
        {
            get
            {
                if (this.NumberOfRawDataProcessTasks < 1)
                    return 1;
                else if (this.NumberOfRawDataProcessTasks > 10)
                    return 10;
                else
                    return this.NumberOfRawDataProcessTasks;
            }
        }

        public TimeSpan? TimeZoneOffset { get; set; }

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public MqttDataCollectorConfig? MqttDataCollectorConfig { get; set; } = new MqttDataCollectorConfig();

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RabbitDataCollectorConfig? RabbitDataCollectorConfig { get; set; } = new RabbitDataCollectorConfig();

        [TypeConverter(typeof(ExpandableObjectConverter))]
        public RedisDataCollectorConfig? RedisDataCollectorConfig { get; set; } = new RedisDataCollectorConfig();

        [JsonConverter(typeof(JsonStringEnumConverter))] 
        public MqBrokerTypes MqBrokerType { get; set; }

        [Category("Advanced Expressions"), DisplayName("Use Methods")]
        public bool? UseMethods { get; set; } = false;

        [Category("Advanced Expressions"), DisplayName("User Provided Class")]
        public string? AdvancedExpressionsClass { get; set; }

        /// <summary>
        /// Which source counts depends on UseMethods. When it is false or null, a non-blank
        /// AdvancedExpressionsClass is enough. When it is true, at least one entry in
        /// AdvancedMethods is needed. A class name alone with UseMethods true gives false.
        /// </summary>
        [Category("Advanced Expressions"), Browsable(false),JsonIgnore]
        public bool HasAdvancedExpression => (UseMethods != true && !String.IsNullOrWhiteSpace( AdvancedExpressionsClass)) || (UseMethods == true && AdvancedMethods?.Count > 0);

        [Category("Advanced Expressions"), Browsable(false)] 
        public string? AdvancedExpressionUsings { get; set; }

        [Category("Advanced Expressions"), DisplayName("Methods")]
        public List<DeviceAdvancedMethod> AdvancedMethods { get; set; } = new List<DeviceAdvancedMethod>();

        [Category("Simulation")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public List<NwReadingSimulationOptions> Simulation { get; set; } = new List<NwReadingSimulationOptions>();

        [Category("Alerts"), DisplayName("No Data Alert")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DeviceAlert NoDataAlert { get; set; } = new DeviceAlert() { Name="No Data", TriggerWhen=AlertTriggerTypes.NoValue, Enabled=false };

        [Category("Alerts"), DisplayName("No Change Alert")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public DeviceAlert NoChangeAlert { get; set; } = new DeviceAlert() { Name = "No Changes", TriggerWhen = AlertTriggerTypes.NoChange, Enabled=false };
       
        /// <summary>
        /// Always yields exactly two alerts, no-data first, then no-change. Both are created
        /// disabled, so callers must check each alert's Enabled flag.
        /// </summary>
        public IEnumerable<DeviceAlert>? Alerts()
        {
            yield return this.NoDataAlert;
            yield return this.NoChangeAlert;
        }

        /// <summary>
        /// Without a name it falls back to the base text; otherwise it prints
        /// Name@[IpAddress:PortNo], with an empty slot where IpAddress is null.
        /// </summary>
        public override string ToString()
        {
            if ( string.IsNullOrWhiteSpace( this.Name ) )
                return base.ToString();

            return $"{this.Name}@[{this.IpAddress}:{this.PortNo}]";
        }

        /// <summary>
        /// Returns true only when this call turns subscriptions off, so the caller can tell whether
        /// the read mode changed. A second call then returns false because subscriptions are
        /// already off.
        /// </summary>
        public bool CheckAndUpdateBulkReadMode( DataCollectorTypes type )
        {
            // A disabled device is left as it is before any unit is scanned.
            if ( this.Enabled == false )
                return false;

            // Only OPC UA and OPC DA collectors have a subscription mode to switch, so every other
            // collector type returns false early. The type checked is the argument, not
            // DeviceType.
            if ( type != DataCollectorTypes.OpcUA && type != DataCollectorTypes.OpcDA )
                return false;

            // Looks only at enabled reading definitions across all groups and units, and compares
            // the signal type as text with the STOCK_CYCLE enum name.
            var hasCycleSignals = UnitGroups.SelectMany( x => x.Units ).SelectMany( x => x.ReadingDefinitions )
                .Where( rd => rd.Enabled == true )
                .Any( x => x.ExtraProps?.SignalType == NwSignalTypes.STOCK_CYCLE.ToString() );

            // Switching to polling here also makes EffectiveDiscardAllOnError follow
            // DiscardAllOnError from now on.
            if ( this.OpcUaUseSubscriptions && hasCycleSignals ) 
            {
                this.OpcUaUseSubscriptions = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when any unit that has not disabled undefined stoppages holds a reading definition
        /// flagged as a valid cycle signal. The reading definition's own Enabled flag is not
        /// checked here, unlike in AllVariables and AllBasicExpressions.
        /// </summary>
        [Browsable(false),JsonIgnore]
        public bool UseUndefinedStoppageGenerator
        {
            get
            {
                var cycleRd = this.UnitGroups.SelectMany( ug => ug.Units )
                                             .Where( u => u.UndefinedStoppagesDisabled == false )
                                             .SelectMany( u => u.ReadingDefinitions )
                                             .Any( rd => rd. ExtraProps?.IsValidCycleSignalForUndefinedStoppage == true );

                return cycleRd;
            }
        }


        /// <summary>
        /// Collects enabled reading definitions that have a VariableName, in group, unit and
        /// definition order. Duplicate variable names are kept as they are.
        /// </summary>
        public List<ReadingDefinition> AllVariables()
        {
            var variables = this.UnitGroups
                                .SelectMany( ug => ug.Units )
                                .SelectMany( ug => ug.ReadingDefinitions )
                                .Where( x => x.IsVariable && x.Enabled == true )
                                .ToList();

            return variables ?? new List<ReadingDefinition>();

        }

        /// <summary>
        /// Collects enabled reading definitions whose Expression is set and that use no advanced
        /// evaluator method, so a definition that has both is left out.
        /// </summary>
        public List<ReadingDefinition> AllBasicExpressions()
        {
            var expressions = this.UnitGroups
                                 .SelectMany( ug => ug.Units )
                                 .SelectMany( ug => ug.ReadingDefinitions )
                                 .Where( x => x.IsBasicExpression && x.Enabled == true )
                                 .ToList();

            return expressions ?? new List<ReadingDefinition>();

        }

        /// <summary>
        /// Builds, from fixed text, the starter C# source offered for a user-provided evaluator
        /// class. The class stores the context in BeforeExecute and has an empty AfterExecute and a
        /// sample method returning int?. The leading comment block lists the array and list helpers
        /// available on the context.
        /// </summary>
        public static string GenerateAdvancedExpressionMockClass()
        {
            var builder = new StringBuilder();
            builder.AppendLine( "#nullable enable" );
            builder.AppendLine( "using System;" );
            builder.AppendLine( "using System.Linq;" );
            builder.AppendLine( "using System.Collections.Generic;" );
            builder.AppendLine( "using System.Dynamic;" );
            builder.AppendLine( "using Lorvilio.NightWatch.Scripting;" );
            builder.AppendLine( "" );
            builder.AppendLine( "/*" );
            builder.AppendLine( "You can use the following utility methods on NwScriptContext instance" );
            builder.AppendLine( "you receive with BeforeExecute" );
            builder.AppendLine("-----------------------------------------------------------------------");
            builder.AppendLine( "public T[]? CastToArray<T>(object value, Func<object?, T> convert)" );
            builder.AppendLine("-----------------------------------------------------------------------");
            builder.AppendLine( "" );
            builder.AppendLine( "Description: This method can be used to cast ICollection<object> (typical raw array received from source)" );
            builder.AppendLine( "to a destination type T[]? using a convert action (i.e. Convert.ToSingle)" );
            builder.AppendLine( "" );
            builder.AppendLine( "Usage:" );
            builder.AppendLine( "var items = _ctx.CastToArrayOf<float>(value, Convert.ToSingle);" );
            builder.AppendLine( "" );
            builder.AppendLine( "-----------------------------------------------------------------------" );
            builder.AppendLine( "public List<T>? CastToList<T>(object value, Func<object?, T> convert)" );
            builder.AppendLine("-----------------------------------------------------------------------");
            builder.AppendLine( "" );
            builder.AppendLine( "Description: This method can be used to cast ICollection<object> (typical raw array received from source)" );
            builder.AppendLine( "to a destination type List<T>? using a convert action (i.e. Convert.ToSingle)" );
            builder.AppendLine( "" );
            builder.AppendLine( "Usage:" );
            builder.AppendLine( "var items = _ctx.CastToList<float>(value, Convert.ToSingle);" );
            builder.AppendLine( "" );
            builder.AppendLine("-----------------------------------------------------------------------");
            builder.AppendLine( "" );
            builder.AppendLine( "*/" );
            builder.AppendLine( "namespace MyNamespace;" );
            builder.AppendLine( "" );
            builder.AppendLine( "public class MyEvaluator" );
            builder.AppendLine( "{" );
            builder.AppendLine( "" );
            builder.AppendLine( "    private dynamic _vars;" );
            builder.AppendLine( "    private NwScriptContext _ctx;" );
            builder.AppendLine( "" );
            builder.AppendLine( "    public void BeforeExecute (NwScriptContext ctx)" );
            builder.AppendLine( "    {" );
            builder.AppendLine( "" );
            builder.AppendLine( "         _ctx = ctx;" );
            builder.AppendLine( "         _vars = ctx.Vars;" );
            builder.AppendLine( "" );
            builder.AppendLine( "    }" );
            builder.AppendLine( "" );
            builder.AppendLine( "    public void AfterExecute (NwScriptContext ctx)" );
            builder.AppendLine( "    {" );
            builder.AppendLine( "" );
            builder.AppendLine( "    }" );
            builder.AppendLine( "" );
            builder.AppendLine("    public int? SampleMethod(NwScriptContext ctx)");
            builder.AppendLine("    {");
            builder.AppendLine("");
            builder.AppendLine("        //Access variable value");
            builder.AppendLine("        //var value = ctx[\"varName\"];");
            builder.AppendLine("");
            builder.AppendLine("        //Access device");
            builder.AppendLine("        //var device = ctx.Device;");
            builder.AppendLine("");
            builder.AppendLine("        //Access Configuration");
            builder.AppendLine("        //var config = ctx.Config;");
            builder.AppendLine("        return null;");
            builder.AppendLine("    }");
            builder.AppendLine( "" );
            builder.AppendLine( "}" );
            return builder.ToString();
        }

        /// <summary>
        /// Builds, from fixed text, a starter C# class that derives from
        /// MqCustomMessageDeserializerBase and overrides the single-message and array deserialize
        /// methods, both of which return null until they are filled in.
        /// </summary>
        public static string GenerateMqDeserializerMockClass()
        {
            var builder = new StringBuilder();
            builder.AppendLine( "#nullable enable" );
            builder.AppendLine( "using Newtonsoft.Json;" );
            builder.AppendLine( "using System;" );
            builder.AppendLine( "using System.Linq;" );
            builder.AppendLine( "using System.Collections.Generic;" );
            builder.AppendLine( "using Lorvilio.NightWatch.MqBrokerMessages;" );
            builder.AppendLine( "using Lorvilio.NightWatch.Commons;" );
            builder.AppendLine( "" );
            builder.AppendLine( "namespace MyNamespace;" );
            builder.AppendLine( "" );
            builder.AppendLine( "public class MyDeserializer : MqCustomMessageDeserializerBase" );
            builder.AppendLine( "{" );
            builder.AppendLine( "" );
            builder.AppendLine( "     public override List<MqRawData>? Deserialize(string? json, MqDataCollectorConfigBase? config=null)" );
            builder.AppendLine( "     {" );
            builder.AppendLine( "         return null;" );
            builder.AppendLine( "     }" );
            builder.AppendLine( "" );
            builder.AppendLine( "     public override List<MqRawData[]>? DeserializeArray(string? json, MqDataCollectorConfigBase? config = null)" );
            builder.AppendLine( "     {" );
            builder.AppendLine( "         return null;" );
            builder.AppendLine( "     }" );
            builder.AppendLine( "}" );
            
            return builder.ToString();
        }

        /// <summary>
        /// The default of true makes subscription mode the starting state of every new device.
        /// </summary>
        private bool _useSubscriptions = true;
    }

    /// <summary>
    /// Extensions that turn the device's discard setting into logging and control flow.
    /// </summary>
    public static class DeviceExtensions
    {
        /// <summary>
        /// Used where a failed reading should abort a pull cycle. It logs an error and, by default,
        /// throws, so the return value of true is only seen when throwException is false. The
        /// result is false whenever subscriptions are on.
        /// </summary>
        public static bool ShouldBreakOnDiscardAllOnError( this Device device, Commons.INightWatchLogger logger,
                                                           string info = "", bool throwException = true)
        {
            if (device.EffectiveDiscardAllOnError == true)
            {
                // A non-blank info is put in front of the message with one space, so "read tag"
                // gives "read tag " followed by the fixed text; blank info adds nothing.
                var errorStr = (string.IsNullOrWhiteSpace(info) ? "" : info + " ") +
                    "DiscardAllOnError condition occured! All readings will be discarded";

                logger.Error(errorStr);

                // The thrown message is the same text that was logged, so the log entry and the
                // exception match.
                if (throwException)
                    throw new Commons.DiscardAllOnErrorException(errorStr);

                return true;
            }

            return false;
        }
    }
}
