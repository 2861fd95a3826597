using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.ComponentModel.DataAnnotations;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Sinks;
using Lorvilio.NightWatch.Models.Channels;
using Lorvilio.NightWatch.Models.Charts;
using Lorvilio.NightWatch.Models.Alerts;

namespace Lorvilio.NightWatch.Models.Configuration;

/// <summary>
/// Data Collector Configuration
/// </summary>
public class DataCollectorConfig {
    /// <summary>
    /// Uinique Id of the Configuration
    /// </summary>
    [Category("General"), ReadOnly(true)]
    public Guid Uid { get; set; }

    /// <summary>
    /// Version
    /// </summary>
    [Category("Version")]
    public string? Version { get; set; }

    /// <summary>
    /// Version No
    /// </summary>
    [Browsable(false)]
    public int? VersionNo { get; set; }

    /// <summary>
    /// Instance Name
    /// </summary>
    [Category("General"), Browsable(true)]
    public string? InstanceName { get; set; }

    /// <summary>
    /// Name / Description of Config
    /// </summary>
    [Category("General")]
    public string Name { get; set; }

    /// <summary>
    /// Enables auto chart generation for triggered alerts
    /// </summary>
    [Category("Charts")]
    [DisplayName("Enable Alert Chart Generation")]
    [Description("")]
    public bool AlertChartsEnabled { get; set; }


    /// <summary>
    /// Overrides device data collection interval
    /// </summary>
    [Category("General")]
    [DisplayName("Data Collection Interval (Seconds)")]
    [Description("Overrides device data collection interval")]
    public int? DataCollectIntervalInSeconds { get; set; }

    /// <summary>
    /// All channels
    /// </summary>
    [Browsable(false), JsonIgnore]
    public List<NwChannelBase> Channels {
        // A new list is built on every read, in the fixed order smtp, telegram, webhook, event
        // grid and teams. Adding to or removing from the returned list does not change the config.
        get {
            List<NwChannelBase> channels = new List<NwChannelBase>();
            channels.AddRange(SmtpChannels);
            channels.AddRange(TelegramChannels);
            channels.AddRange(WebHookChannels);
            channels.AddRange(EventGridChannels);
            channels.AddRange(MSTeamsChannels);
            return channels;
        }
    }

    /// <summary>
    /// Adds a new channel
    /// </summary>
    /// <param name="channel">New channel</param>
    /// <exception cref="NotSupportedException"></exception>
    public void AddChannel(NwChannelBase channel) {
        // Type patterns match top to bottom, so a subclass of a listed channel type goes into the
        // first list it matches. Any other type throws.
        switch (channel) {
            case SmtpChannel c:
                SmtpChannels.Add(c);
                break;
            case TelegramChannel c:
                TelegramChannels.Add(c);
                break;
            case WebHookChannel c:
                WebHookChannels.Add(c);
                break;
            case EventGridChannel c:
                EventGridChannels.Add(c);
                break;
            case MSTeamsChannel c:
                MSTeamsChannels.Add(c);
                break;

            default:
                throw new NotSupportedException($"Specified channel '{channel.SinkType}' type is not supported");
        }
    }


    /// <summary>
    /// Removes a channel
    /// </summary>
    /// <param name="channel">Channel to remove</param>
    /// <exception cref="NotSupportedException"></exception>
    public void RemoveChannel(NwChannelBase channel) {
        // Removal goes through List.Remove, so a channel that is not present is ignored without
        // error.
        switch (channel) {
            case SmtpChannel c:
                SmtpChannels.Remove(c);
                break;
            case TelegramChannel c:
                TelegramChannels.Remove(c);
                break;
            case WebHookChannel c:
                WebHookChannels.Remove(c);
                break;
            case EventGridChannel c:
                EventGridChannels.Remove(c);
                break;
            case MSTeamsChannel c:
                MSTeamsChannels.Remove(c);
                break;

            default:
                throw new NotSupportedException($"Specified channel '{channel.SinkType}' type is not supported");
        }
    }

    /// <summary>
    /// Dataollector type. Defaults to ModbusTcp
    /// </summary>
    [Category("General"), ReadOnly(true), JsonConverter(typeof(JsonStringEnumConverter))]
    public DataCollectorTypes Type { get; set; } = DataCollectorTypes.ModbusTcp;

    /// <summary>
    /// Tenant Id 
    /// </summary>
    [Category("General"), Browsable(true)]
    public Guid TenantId { get; set; } = Guid.Empty;

    /// <summary>
    /// Instance Id 
    /// </summary>
    [Category("General"), Browsable(true)]
    public Guid InstanceId { get; set; } = Guid.Empty;


    /// <summary>
    /// Actor path of the chart generator actor
    /// </summary>
    [Category("Charts")]
    [DisplayName("Chart Generator Actor Path")]
    [Description("")]
    public string ChartGeneratorRemoteActorPath { get; set; } = "akka.tcp://NightWatchCharts@localhost:8888/user/chartgenerator";

    /// <summary>
    /// Actor path of the chart config update actor path
    /// </summary>
    [Category("Charts")]
    [DisplayName("Chart Generator Config Actor Path")]
    [Description("Overrides device data collection interval")]
    public string ChartGeneratorConfiguratorRemoteActorPath { get; set; } = "akka.tcp://NightWatchCharts@localhost:8888/user/chartgeneratorconfig";

    /// <summary>
    /// Data generation interval
    /// </summary>
    [Category("Simulation")]
    [DisplayName("Data Generation Interval (Seconds)")]
    public int SimulationDataGenerationIntervalInSeconds { get; set; } = 3;

    /// <summary>
    /// Retry policy for Modbus Tcp and Serial Port devices. Default RetryCount = 3, RetryDelayMilliseconds = 2000
    /// </summary>
    [Category("Policies"), TypeConverter(typeof(ExpandableObjectConverter))]
    public ModbusRetryPolicy ModbusRetryPolicy { get; set; } = new ModbusRetryPolicy();

    /// <summary>
    /// Retry policy for Modbus Tcp and  devices. Default RetryCount = 3, RetryDelayMilliseconds = 2000
    /// </summary>
    [Category("Policies"), TypeConverter(typeof(ExpandableObjectConverter))]
    public TcpRetryPolicy TcpRetryPolicy { get; set; } = new TcpRetryPolicy();


    /// <summary>
    /// Retry policy for serial port devices. Default RetryCount = 3, RetryDelayMilliseconds = 2000
    /// </summary>
    [Category("Policies"), TypeConverter(typeof(ExpandableObjectConverter))]
    public SerialPortRetryPolicy SerialPortRetryPolicy { get; set; } = new SerialPortRetryPolicy();

    /// <summary>
    /// Retry policy for mqbroker devices. Default RetryCount = 3, RetryDelayMilliseconds = 2000
    /// </summary>
    [Category("Policies"), TypeConverter(typeof(ExpandableObjectConverter))]
    public MqBrokerRetryPolicy MqBrokerRetryPolicy { get; set; } = new MqBrokerRetryPolicy();

    /// <summary>
    /// Device groups for data collection
    /// </summary>
    [Category("Data Collection")]
    public List<DeviceGroup> DeviceGroups { get; set; } = new List<DeviceGroup> {
        new DeviceGroup { Name = "Default" }
    };



    /// <summary>
    /// Chart screen definitions for this config
    /// </summary>
    [Category("Charts"), TypeConverter(typeof(ExpandableObjectConverter))]
    public ChartScreens ChartScreens { get; set; } = new ChartScreens();

    /// <summary>
    /// Chart Widget definitions for this config
    /// </summary>
    [Category("Charts")]
    public List<ChartWidget> Widgets { get; set; } = new List<ChartWidget>();

    /// <summary>
    /// Email Channels
    /// </summary>
    [Category("Channels")]
    public List<SmtpChannel> SmtpChannels { get; set; } = new List<SmtpChannel>();

    /// <summary>
    /// Telegram Channels
    /// </summary>
    [Category("Channels")]
    public List<TelegramChannel> TelegramChannels { get; set; } = new List<TelegramChannel>();


    /// <summary>
    /// WebHook Channels
    /// </summary>
    [Category("Channels")]
    public List<WebHookChannel> WebHookChannels { get; set; } = new List<WebHookChannel>();

    /// <summary>
    /// Event Grid Channels
    /// </summary>
    [Category("Channels")]
    public List<EventGridChannel> EventGridChannels { get; set; } = new List<EventGridChannel>();

    /// <summary>
    /// MSTeam Channels
    /// </summary>
    [Category("Channels")]
    public List<MSTeamsChannel> MSTeamsChannels { get; set; } = new List<MSTeamsChannel>();


    /// <summary>
    /// List of Alerts
    /// </summary>
    [Category("Alerts")]
    public List<ReadingAlert> Alerts { get; set; } = new List<ReadingAlert>();

    /// <summary>
    /// For IO Boxes only. Does not avaiable in GUI
    /// </summary>
    public List<DataCollectorConfigItemRef> ItemRefs { get; set; } = new List<DataCollectorConfigItemRef>();

    /// <summary>
    /// Mqtt Sinks
    /// </summary>
    [Category("Sinks")]
    public List<MqttSinkConfig> MqttSinks { get; set; } = new List<MqttSinkConfig>();

    /// <summary>
    /// Redis Sinks
    /// </summary>
    [Category("Sinks")]
    public List<RedisSinkConfig> RedisSinks { get; set; } = new List<RedisSinkConfig>();

    /// <summary>
    /// Rabbit Sinks
    /// </summary>
    [Category("Sinks")]
    public List<RabbitSinkConfig> RabbitSinks { get; set; } = new List<RabbitSinkConfig>();

    /// <summary>
    /// DB Sinks
    /// </summary>
    [Category("Sinks"), JsonPropertyName("ModbusDataDbSinks")]
    public List<DatabaseSinkConfig> DatabaseSinks { get; set; } = new List<DatabaseSinkConfig>();

    /// <summary>
    /// Dcas Energy Sinks
    /// </summary>
    [Category("Sinks")]
    public List<DcasEnergySinkConfig> DcasEnergySinks { get; set; } = new List<DcasEnergySinkConfig>();

    /// <summary>
    /// WebHook Sinks
    /// </summary>
    [Category("Sinks")]
    public List<WebHookSinkConfig> WebHookSinks { get; set; } = new List<WebHookSinkConfig>();

    /// <summary>
    /// Opc Ua Sinks
    /// </summary>
    [Category("Sinks")]
    public List<OpcUaSinkConfig> OpcUaSinks { get; set; } = new List<OpcUaSinkConfig>();

    /// <summary>
    /// Dcas Panel Sinks
    /// </summary>
    [Category("Sinks")]
    public List<DcasPanelSinkConfig> DcasPanelSinks { get; set; } = new List<DcasPanelSinkConfig>();

    /// <summary>
    /// Influx Sinks
    /// </summary>
    [Category("Sinks")]
    public List<InfluxSinkConfig> InfluxDbSinks { get; set; } = new List<InfluxSinkConfig>();

    /// <summary>
    /// EasyThings Data Sinks
    /// </summary>
    [Category("Sinks")]
    public List<EasyThingsDataSinkConfig> EasyThingsDataSinks { get; set; } = new List<EasyThingsDataSinkConfig>();

    [Category("Sinks")]
    public List<ReThinkDbSinkConfig> ReThinkDbSinks { get; set; } = new List<ReThinkDbSinkConfig>();

    [Category("Sinks")]
    public List<KafkaSinkConfig> KafkaSinks { get; set; } = new List<KafkaSinkConfig>();

    [Category("Sinks")]
    public List<MongoDbSinkConfig> MongoDbSinks { get; set; } = new List<MongoDbSinkConfig>();

    [Category("Sinks")]
    public List<TimeStreamDbSinkConfig> TimeStreamDbSinks { get; set; } = new List<TimeStreamDbSinkConfig>();

    [Category("Sinks")]
    public List<AzureServiceBusSinkConfig> AzureServiceBusSinks { get; set; } = new List<AzureServiceBusSinkConfig>();




    /// <summary>
    /// Gets all sinks of this config
    /// </summary>
    [Browsable(false), JsonIgnore]
    public List<NwSinkBase> Sinks {
        // A new list is built on every read, in the order of the cases below. Changes to it are
        // not written back to the config.
        get {
            List<NwSinkBase> sinks = new List<NwSinkBase>();
            sinks.AddRange(MqttSinks);
            sinks.AddRange(RedisSinks);
            sinks.AddRange(RabbitSinks);
            sinks.AddRange(DatabaseSinks);
            sinks.AddRange(DcasEnergySinks);
            sinks.AddRange(WebHookSinks);
            sinks.AddRange(OpcUaSinks);
            sinks.AddRange(DcasPanelSinks);
            sinks.AddRange(InfluxDbSinks);
            sinks.AddRange(EasyThingsDataSinks);
            sinks.AddRange(ReThinkDbSinks);
            sinks.AddRange(KafkaSinks);
            sinks.AddRange(MongoDbSinks);
            sinks.AddRange(TimeStreamDbSinks);
            sinks.AddRange(AzureServiceBusSinks);
            return sinks;
        }
    }


    /// <summary>
    /// Add new sink
    /// </summary>
    /// <param name="sink">Sink do be added</param>
    /// <exception cref="NotSupportedException"></exception>
    public void AddSink(NwSinkBase sink) {
        // A sink type without a case here throws NotSupportedException. A new sink kind needs a
        // list, a case here, a case in RemoveSink and a line in Sinks.
        switch (sink) {
            case MqttSinkConfig s:
                MqttSinks.Add(s);
                break;
            case RedisSinkConfig s:
                RedisSinks.Add(s);
                break;
            case RabbitSinkConfig s:
                RabbitSinks.Add(s);
                break;
            case DatabaseSinkConfig s:
                DatabaseSinks.Add(s);
                break;
            case DcasEnergySinkConfig s:
                DcasEnergySinks.Add(s);
                break;
            case WebHookSinkConfig s:
                WebHookSinks.Add(s);
                break;
            case OpcUaSinkConfig s:
                OpcUaSinks.Add(s);
                break;

            case DcasPanelSinkConfig s:
                DcasPanelSinks.Add(s);
                break;

            case InfluxSinkConfig s:
                InfluxDbSinks.Add(s);
                break;


            case EasyThingsDataSinkConfig s:
                EasyThingsDataSinks.Add(s);
                break;

            case ReThinkDbSinkConfig s:
                ReThinkDbSinks.Add(s);
                break;

            case KafkaSinkConfig s:
                KafkaSinks.Add(s);
                break;

            case MongoDbSinkConfig s:
                MongoDbSinks.Add(s);
                break;

            case TimeStreamDbSinkConfig s:
                TimeStreamDbSinks.Add(s);
                break;

            case AzureServiceBusSinkConfig s:
                AzureServiceBusSinks.Add(s);
                break;

            default:
                throw new NotSupportedException($"Specified sink '{sink.SinkType}' type is not supported");
        }
    }


    /// <summary>
    /// Removes a Sink
    /// </summary>
    /// <param name="sink">Sink do be removed</param>
    /// <exception cref="NotSupportedException"></exception>
    public void RemoveSink(NwSinkBase sink) {
        // Removing a sink that is not in its list has no effect.
        switch (sink) {
            case MqttSinkConfig s:
                MqttSinks.Remove(s);
                break;
            case RedisSinkConfig s:
                RedisSinks.Remove(s);
                break;
            case RabbitSinkConfig s:
                RabbitSinks.Remove(s);
                break;
            case DatabaseSinkConfig s:
                DatabaseSinks.Remove(s);
                break;
            case DcasEnergySinkConfig s:
                DcasEnergySinks.Remove(s);
                break;
            case WebHookSinkConfig s:
                WebHookSinks.Remove(s);
                break;
            case OpcUaSinkConfig s:
                OpcUaSinks.Remove(s);
                break;

            case DcasPanelSinkConfig s:
                DcasPanelSinks.Remove(s);
                break;

            case InfluxSinkConfig s:
                InfluxDbSinks.Remove(s);
                break;


            case EasyThingsDataSinkConfig s:
                EasyThingsDataSinks.Remove(s);
                break;

            case ReThinkDbSinkConfig s:
                ReThinkDbSinks.Remove(s);
                break;

            case KafkaSinkConfig s:
                KafkaSinks.Remove(s);
                break;

            case MongoDbSinkConfig s:
                MongoDbSinks.Remove(s);
                break;

            case TimeStreamDbSinkConfig s:
                TimeStreamDbSinks.Remove(s);
                break;

            case AzureServiceBusSinkConfig s:
                AzureServiceBusSinks.Remove(s);
                break;

            default:
                throw new NotSupportedException($"Specified sink '{sink.SinkType}' type is not supported");
        }
    }

    /// <summary>
    /// Gets if the configutation has already been validated
    /// </summary>
    [JsonIgnore, ReadOnly(true)]
    public virtual bool IsValid { get; protected set; }


    /// <summary>
    /// If true, configuration of a stress test simulation. Duration and interval settings has no effect in this mode
    /// </summary>
    [JsonIgnore, Browsable(false)]
    public bool IsStressTestConfig { get; set; }

    /// <summary>
    /// Milliseconds between two produced stress test simulation data. Has effect only in stress test mode
    /// </summary>
    [JsonIgnore, Browsable(false)]
    public int StressTestSimulationIntervalMs { get; set; } = 100;

    /// <summary>
    /// Duration of stress test data generation in seconds. Has effect only in stress test mode
    /// </summary>
    [JsonIgnore, Browsable(false)]
    public int StressTestDurationInSeconds { get; set; } = 60;

    private object _validationLock = new object();

    /// <summary>
    /// Test constructor. Creates a new config with a unique id
    /// </summary>
    public DataCollectorConfig() {
        // Every new config gets a fresh Uid. Deserialization through System.Text.Json calls this
        // constructor and then sets Uid from the JSON.
        Uid = Guid.NewGuid();
    }

    /// <summary>
    /// Cretes a new configuration with the specified name
    /// </summary>
    /// <param name="name">Configuration name</param>
    public DataCollectorConfig(string name) : this() {
        Name = name;
    }


    /// <summary>
    /// Checks if TenantId and InstanceId is valid
    /// </summary>
    public bool IsTenantAndInstanceValid() {
        // Both ids must be set. Guid.Empty in either one makes this false.
        return TenantId != Guid.Empty && InstanceId != Guid.Empty;
    }


    /// <summary>
    /// Validates the configuration
    /// </summary>
    /// <returns>List of validation errors. null if config is valid</returns>
    public virtual List<string>? Validate() {
        // Runs every layer check in a fixed order and merges all their messages into one list, so
        // a single call reports every problem at once. The list is returned even when it is empty.
        List<string> result = new List<string>();

        result.SafeAddRange(ValidateDeviceGroups());
        result.SafeAddRange(ValidateDevices());
        result.SafeAddRange(ValidateUnits());
        result.SafeAddRange(ValidateReadingDefinitions());
        result.SafeAddRange(ValidateReadingDefinitionAdresses());
        result.SafeAddRange(ValidatePlc());
        result.SafeAddRange(ValidateMultipleSignals());

        // IsValid is true only when no check produced a message. It is written under the lock so
        // that concurrent Validate calls do not overlap on it.
        lock (_validationLock) {
            IsValid = (result?.Count ?? 0) == 0;
        }

        return result;
    }



    /// <summary>
    /// Cross validation of device group layer
    /// </summary>
    protected virtual List<string> ValidateDeviceGroups() {
        // An empty or null DeviceGroups list stops here with a single message, so the per-group
        // and Uid checks below never see a null list. The default config holds one "Default" group
        // with no devices, so it fails this check until devices are added.
        List<string> result = new List<string>();
        if ((DeviceGroups?.Count ?? 0) == 0) {
            result.Add("[DeviceGroups] Configuration does not contain any device groups.");
            return result;
        }

        // Each group with no devices produces one message, keyed by Name. Two empty groups with
        // the same name therefore produce two identical lines.
        DeviceGroups.Where(x => (x.Devices?.Count ?? 0) == 0).Select(x => x.Name).ToList().ForEach(x => {
            result.Add("[DeviceGroup] Device group with Name='" + x + "' does not have any devices!");
        });

        result.SafeAddRange(ValidateNamedModelUid(DeviceGroups!, "DeviceGroup"));

        return result;
    }


    /// <summary>
    /// Cross validation of device layer
    /// </summary>
    protected virtual List<string> ValidateDevices() {
        List<string> result = new List<string>();

        // Devices from every group are flattened into one list, so both the duplicate address
        // check and the Uid check span all groups.
        var devices = DeviceGroups?.SelectMany(x => x.Devices)?.ToList();


        if (devices == null || devices.Count == 0) {
            result.Add("[Devices] Configuration does not contain any devices.");
            return result;
        }

        devices.Where(x => (x.UnitGroups?.Count ?? 0) == 0).Select(x => x.Name).ToList().ForEach(x => {
            result.Add("[Device] Device with Name='" + x + "' does not have any unit groups!");
        });

        if (Type != DataCollectorTypes.IoBox) {
            devices.GroupBy(d => new { d.IpAddress, d.PortNo })
                .Select(g => new { g.Key, Count = g.Count() })
                .Where(x => x.Count > 1).ToList().ForEach(x => {
                    result.Add($"[Device] Device with Ip={x.Key.IpAddress} and Port={x.Key.PortNo} defined multiple times!");
                });
        }

        result.SafeAddRange(ValidateNamedModelUid(devices, "Device"));

        return result;
    }

    /// <summary>
    /// Cross validation of units layer
    /// </summary>
    protected virtual List<string> ValidateUnits() {
        List<string> result = new List<string>();

        // Units are checked across the whole hierarchy. If the flattened list is empty, only the
        // single "no units" message is returned.
        var units = DeviceGroups?.SelectMany(x => x.Devices)?.SelectMany(x => x.UnitGroups)?.SelectMany(x => x.Units)?.ToList();
        if (units == null || units.Count == 0) {
            result.Add("[Units] Configuration does not contain any units.");
            return result;
        }

        units.Where(x => (x.ReadingDefinitions?.Count ?? 0) == 0).Select(x => x.Name).ToList().ForEach(x => {
            result.Add("[Unit] Unit with Name='" + x + "' does not have any reading definition!");
        });

        result.SafeAddRange(ValidateNamedModelUid(units, "Unit"));

        return result;
    }

    /// <summary>
    /// Cross validation of reading definitions layer
    /// </summary>
    protected virtual List<string> ValidateReadingDefinitions() {
        List<string> result = new List<string>();
        // Reading definitions from all units are flattened here. Uid uniqueness is enforced across
        // the whole config, not per unit.
        var readingDefs = DeviceGroups?.SelectMany(x => x.Devices)?.SelectMany(x => x.UnitGroups)?.SelectMany(x => x.Units)?.SelectMany(x => x.ReadingDefinitions)?.ToList();
        if (readingDefs == null || readingDefs.Count == 0) {
            result.Add("[Reading Definition] Configuration does not contain any reading definitions.");
            return result;
        }
        
        result.SafeAddRange(ValidateNamedModelUid(readingDefs, "Reading Definition"));

        return result;
    }



    /// <summary>
    /// Cross validation of reading definition address layer
    /// </summary>
    protected virtual List<string> ValidateReadingDefinitionAdresses()
    {
        List<string> result = new List<string>();

        // Each reading definition is projected together with its device's IP and port and its
        // unit's UnitId, so duplicates can be grouped by the full device address.
        var readingDefs = DeviceGroups
            .SelectMany(dg => dg.Devices, (dg, d) => new { dg, d })
            .SelectMany(a => a.d.UnitGroups, (a, ug) => new { a.dg, a.d, ug })
            .SelectMany(a => a.ug.Units, (a, u) => new { a.dg, a.d, a.ug, u })
            .SelectMany(a => a.u.ReadingDefinitions, (a, rd) => new { DgName = a.dg.Name, DeviceName = a.d.Name, UgName = a.ug.Name, UnitName = a.u.Name, rd.Name, Adress = rd.Address, UnitId = a.u.UnitId, a.d.IpAddress, a.d.PortNo }); ;


        // PlcS7 configs skip this check because ValidatePlc covers them instead. Addresses of 0 or
        // below are left out, so unset addresses never count as duplicates. The key includes
        // UnitId, so address 40 may appear once for UnitId 1 and once for UnitId 2 on the same IP
        // and port. It may not appear twice for the same UnitId.
        if (Type != DataCollectorTypes.PlcS7) {
            readingDefs!.Where(x => x.Adress > 0).GroupBy(x => new { x.IpAddress, x.PortNo, x.UnitId, x.Adress })
                .Select(g => new { g.Key, Count = g.Count() })
                .Where(m => m.Count > 1).ToList().ForEach(x => {
                    result.Add($"[Reading Definition] Address '{x.Key.Adress}' is duplicate for {x.Key.IpAddress}:{x.Key.PortNo}! Adresses can not be duplicated for device identified by IP and Port No");
                });
        }

        return result;
    }

    /// <summary>
    /// Validation of reading definition layer
    /// </summary>
    protected virtual List<string> ValidatePlc()
    {
        // For any type other than PlcS7 this returns null rather than an empty list.
        if (Type != DataCollectorTypes.PlcS7)
            return null;

        List<string> result = new List<string>();

        var readingDefs = DeviceGroups
            .SelectMany(dg => dg.Devices, (dg, d) => new { dg, d })
            .SelectMany(a => a.d.UnitGroups, (a, ug) => new { a.dg, a.d, ug })
            .SelectMany(a => a.ug.Units, (a, u) => new { a.dg, a.d, a.ug, u })
            .SelectMany(a => a.u.ReadingDefinitions, (a, rd) => new { DeviceGroupName = a.dg.Name, DeviceName = a.d.Name, UnitGroupName = a.ug.Name, UnitName = a.u.Name, ReadingDefName = rd.Name, rd.PlcDataType, rd.PlcDataBlock });


        // Plc Data Type
        var plcDataTypeErrors = readingDefs.Where(rd => rd.PlcDataType == Plc.PlcDataTypes.None).Select(rd => $"[Reading Definition] Invalid Plc Data Type for '{rd.ReadingDefName}' ({rd.DeviceGroupName} > {rd.DeviceName} > {rd.UnitGroupName} > {rd.UnitName})").ToList();
        // Each reading whose PlcDataType is None gets one message, with its full hierarchy path
        // for locating it.
        if (plcDataTypeErrors.Count > 0)
            result.AddRange(plcDataTypeErrors);


        // Plc Data Block
        result.AddRange(readingDefs.Where(rd => rd.PlcDataBlock <= 0).Select(rd => $"[Reading Definition] Invalid Plc Data Block for '{rd.ReadingDefName}' ({rd.DeviceGroupName} > {rd.DeviceName} > {rd.UnitGroupName} > {rd.UnitName})").ToList());


        // Data block numbers must be positive. A block of 0 or a negative number yields one
        // message per reading.
        return result;
    }

    /// <summary>
    /// Generics of unique Uid validation
    /// </summary>
    protected virtual List<string> ValidateNamedModelUid<T>(IEnumerable<T> items, string prefix) where T : NamedModel
    {
        // One message is produced per repeated Uid, not per item. Three items sharing one Uid give
        // a single line.
        List<string> result = new List<string>();

        (from x in items.Cast<NamedModel>()
         group x by x.Uid into g
         let count = g.Count()
         select new { Uid = g.Key, Count = count })
             .Where(x => x.Count > 1).ToList().ForEach(x => {
                 result.Add(($"Duplicate items with Uid='{x.Uid}'.").Prefix(prefix));
             });

        return result;
    }

    /// <summary>
    /// Cross validation of multiple signal types definitions. Ensures only single cycle, test and status signals.
    /// </summary>
    public List<string> ValidateMultipleSignals()
    {
        // Only readings of enabled devices that are themselves enabled and not marked
        // MesDoNotProcess take part. Disabled duplicates are never reported.
        List<string> result = new List<string>();

        var readingDefinitions =
            (from dg in this.DeviceGroups
             from d in dg.Devices
             from ug in d.UnitGroups
             from u in ug.Units
             from rd in u.ReadingDefinitions
             where d.Enabled == true && rd.Enabled == true && rd.MesDoNotProcess == false
             select new
             {
                 DeviceGroupName = dg.Name,
                 DeviceGroupUid = dg.Uid,
                 DeviceUid = d.Uid,
                 DeviceName = d.Name,
                 UnitGroupName = ug.Name,
                 UnitGroupUid = ug.Uid,
                 UnitName = u.Name,
                 UnitUid = u.Uid,
                 SignalType = rd.ExtraProps.SignalTypeEnum,
                 u.UndefinedStoppagesDisabled
             }).ToList();

        // Counts are grouped per unit, so each unit may have at most one signal of each checked
        // type. A STOCK_CYCLE signal on a unit with UndefinedStoppagesDisabled is excluded from
        // counting, so such a unit may carry several cycle signals.
        void Check(NwSignalTypes signalType) {
            var errors =
                from x in readingDefinitions
                where x.SignalType == signalType && !(x.SignalType == NwSignalTypes.STOCK_CYCLE && x.UndefinedStoppagesDisabled == true)
                group x by new { x.DeviceGroupName, x.DeviceGroupUid, x.DeviceName, x.DeviceUid, x.UnitGroupName, x.UnitGroupUid, x.UnitName, x.UnitUid, x.SignalType } into g
                let count = g.Count()
                select new { g.Key, Count = count } into r
                where r.Count > 1
                select $"Multiple {signalType} signals defined for '{r.Key.DeviceGroupName} > {r.Key.DeviceName} > {r.Key.UnitGroupName} > {r.Key.UnitName}'. Only one {signalType} signal allowed per unit";

            result.SafeAddRange(errors);
        }

        // Only these three signal types are limited. All other signal types may repeat within a
        // unit.
        Check(NwSignalTypes.STOCK_CYCLE);
        Check(NwSignalTypes.STATUS);
        Check(NwSignalTypes.TEST_PROD);

        return result;

    }

    /// <summary>
    /// Gets the device of the specified unit with Uid
    /// </summary>
    /// <param name="unitId">Unit Uid</param>
    public virtual Device? GetDeviceOfUnit(Guid unitId)
    {
        // The lookups below return the first match in group, device, unit group and unit order.
        // They return null when nothing matches.
        return
           (from dg in this.DeviceGroups
            from d in dg.Devices
            from ug in d.UnitGroups
            from u in ug.Units
            where u.Uid == unitId
            select d).FirstOrDefault();
    }

    /// <summary>
    /// Gets the device of the specified reading definition with Uid
    /// </summary>
    /// <param name="readingDefUid">Reading Definition Uid</param>
    public virtual Device? GetDeviceOfReadingDef(Guid readingDefUid)
    {
        return
           (from dg in this.DeviceGroups
            from d in dg.Devices
            from ug in d.UnitGroups
            from u in ug.Units
            from rd in u.ReadingDefinitions
            where rd.Uid == readingDefUid
            select d).FirstOrDefault();
    }

    /// <summary>
    /// Gets the device of the specified unitgroup with Uid
    /// </summary>
    /// <param name="unitGroupId">UnitGroup Uid</param>
    public virtual Device? GetDeviceOfUnitGroup(Guid unitGroupId)
    {
        return
           (from dg in this.DeviceGroups
            from d in dg.Devices
            from ug in d.UnitGroups
            where ug.Uid == unitGroupId
            select d).FirstOrDefault();
    }

    /// <summary>
    /// Gets the unit of reading definition with Uid
    /// </summary>
    /// <param name="readingDefUid">Reading Definition Uid</param>
    public virtual Unit? GetUnitOfReadingDef(Guid readingDefUid)
    {
        return
           (from dg in this.DeviceGroups
            from d in dg.Devices
            from ug in d.UnitGroups
            from u in ug.Units
            from rd in u.ReadingDefinitions
            where rd.Uid == readingDefUid
            select u).FirstOrDefault();
    }

    /// <summary>
    /// Gets all units
    /// </summary>
    public virtual List<Unit> GetUnits()
    {
        // A unit whose Uid appears more than once is returned only once, and the first occurrence
        // is the one kept.
        return
           (from dg in this.DeviceGroups
            from d in dg.Devices
            from ug in d.UnitGroups
            from u in ug.Units
            select u).DistinctBy(x => x.Uid).ToList();
    }

    /// <summary>
    /// Gets distinct chart reading definition
    /// </summary>
    public List<ChartReadingDefinition>? GetDistinctChardReadingDeifinitons()
    {
        // When there are no widgets this returns null rather than an empty list.
        if (!Widgets.HasItems())
            return null;

        // Distinct relies on the equality of ChartReadingDefinition. The same definition used by
        // several widgets is listed once only when that equality treats the entries as equal.
        return Widgets?.SelectMany(w => w.ReadingDefinitions)?.Distinct()?.ToList();
    }

    /// <summary>
    /// Gets the timezone offset of the sepcfied device. Returns null if timezone offset is not set
    /// </summary>
    /// <param name="deviceUid">Uniqueid of the device</param>
    public TimeSpan? GetTimeZoneOffset(Guid deviceUid)
    {
        // This returns null both when no device has the given Uid and when the device has no
        // offset set.
        return this?.DeviceGroups?.SelectMany(x => x.Devices)?.FirstOrDefault(x => x.Uid == deviceUid)?.TimeZoneOffset;
    }

    /// <summary>
    /// If config is OpcUa or OpcDa, activates bulk read for all devices, if not cancels.
    /// </summary>
    public void CheckAndUpdateDeviceBulkRead()
    {
        // Non-OPC configs return at once, and their devices are left untouched.
        if(Type != DataCollectorTypes.OpcUA && Type != DataCollectorTypes.OpcDA)
            return;

        // Disabled devices are skipped and keep their current bulk read mode.
        var devices = DeviceGroups
            .SelectMany(dg => dg.Devices, (dg, d) => new { dg, d })
            .Where(a => a.d.Enabled)
            .Select(a => a.d);

        foreach (var device in devices) {
            device.CheckAndUpdateBulkReadMode(this.Type);
        }
    }

    /// <summary>
    /// Sets number of raw data process task to 1 for all devices to ensure order when raw data comes faster than they're processed
    /// </summary>
    public void ForceSingleRawDataProcessTasks() {
        // Only enabled devices are set to a single processing task. Disabled devices keep their
        // value.
        var devices = DeviceGroups
            .SelectMany(dg => dg.Devices, (dg, d) => new { dg, d })
            .Where(a => a.d.Enabled)
            .Select(a => a.d);

        foreach (var device in devices) {
            device.NumberOfRawDataProcessTasks = 1;
        }
    }

    /// <summary>
    /// Getirilen konfigurasyonda UndefinedStoppage generator aktif mi?
    /// </summary>
    public bool UseUndefinedStoppageGenerator {
        get 
        {
            // This is true when at least one reading, in a unit that does not disable undefined
            // stoppages, is a valid cycle signal for that purpose.
            var undefinedStoppageUnits = DeviceGroups.SelectMany(x => x.Devices)
                .SelectMany(x => x.UnitGroups)
                .SelectMany(x => x.Units)
                .Where(u => u.UndefinedStoppagesDisabled == false)
                .SelectMany(x => x.ReadingDefinitions)
                .Where(rd => rd.ExtraProps?.IsValidCycleSignalForUndefinedStoppage == true)
                .ToList();

            return undefinedStoppageUnits.Any();
        }
    }
    
    /// <summary>
    /// Sets the device types to the config type. Should be called after the config is deserialized
    /// </summary>
    public void EnsureDeviceTypes() {
        // This overwrites every device's type with the config type, whatever was stored in the
        // JSON.
        DeviceGroups.SelectMany(x => x.Devices).ToList().ForEach(de => de.DeviceType = this.Type);
    }

    /// <summary>
    /// Prepares config for stress test.Type is forced to opcua. Settings are ignored will be deprecated in the future
    /// </summary>
    public void PrepareForStressTest(StressTestSettings settings) {
        // The type is forced to OpcUA, and the existing alerts and device groups are thrown away.
        Type = DataCollectorTypes.OpcUA;
        StressTestSimulationIntervalMs = settings.SimulationMilliseconds;
        StressTestDurationInSeconds = settings.StressTestDurationInSeconds;
        IsStressTestConfig = true;
        this.Alerts?.Clear();

        // The group is built fully before being added at the end, so DeviceGroups stays empty
        // while it is being filled.
        DeviceGroups = new List<DeviceGroup>();

        DeviceGroup dg = new DeviceGroup {
            Name = "Stress Test Device Group"
        };
        // The device, unit group and unit lists are cleared before adding, so each generated level
        // holds exactly one generated child.
        dg.Devices.Clear();

        // Enumerable.Range with a count of 0 creates no devices, and a negative count throws
        // ArgumentOutOfRangeException.
        foreach (var deviceNo in Enumerable.Range(1, settings.DeviceCount)) {
            // Every device uses "localhost" without a distinct port, so generated devices share
            // one IP and port pair.
            Device device = new Device {
                Name = $"Stress Test Device #{deviceNo}",
                IpAddress = "localhost",
                NumberOfRawDataProcessTasks = settings.DataProcessTasksPerDevice
            };
            dg.Devices.Add(device);

            UnitGroup unitGrp = new UnitGroup {
                Name = $"Stress Test Unit Group #{deviceNo}"
            };
            device.UnitGroups.Clear();
            device.UnitGroups.Add(unitGrp);

            Unit unit = new Unit {
                Name = $"Stress Test Unit #{deviceNo}"
            };

            unitGrp.Units.Clear();  
            unitGrp.Units.Add(unit);

            // Each device gets ReadingPerDevice readings named by device and reading number.
            // Device 2, reading 3 is "Reading #2.3".
            foreach (var readingNo in Enumerable.Range(1, settings.ReadingPerDevice)) {
                ReadingDefinition readingDef = new ReadingDefinition {
                    Name = $"Reading #{deviceNo}.{readingNo}",
                    DataType = NwDataTypes.Int64,
#pragma warning disable CS0618 // Type or member is obsolete
                    Simulation = new Simulation.NwSimulationOptions(),
#pragma warning restore CS0618 // Type or member is obsolete
                };
                unit.ReadingDefinitions.Add(readingDef);
            }
        }

        DeviceGroups.Add(dg);
    }
}
