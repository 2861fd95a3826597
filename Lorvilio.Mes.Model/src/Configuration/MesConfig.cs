/*
 * Root MES settings object, with constants for its JSON file names and its section name. It groups
 * the tenant and instance identity, the deployment mode, the broker consumer and publisher
 * sections, counter slicing, the state store choice with one section per store, and the offline
 * sync settings. Category, DisplayName and Browsable attributes control how a property grid groups
 * and labels each entry. Enum properties marked with JsonStringEnumConverter are written as their
 * names rather than numbers. Derived flags and IsTenantAndInstanceValid let callers check the
 * loaded values before using them.
 */
using System.ComponentModel;
using System.Text.Json.Serialization;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.Mes.DataStore.EasyMesApi;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Model.Configuration;

public class MesConfig
{
    private const string _FileName = "messettings";
    public const string FileName = _FileName + ".json";
    public const string SectionName = "Mes";
    /// <summary>
    /// The environment name goes between the base name and the extension. For example, an
    /// environment named Production gives messettings.Production.json, next to the plain
    /// messettings.json.
    /// </summary>
    public static string EnvFileName => _FileName + "." + Env.EnvironmentName + ".json";

    [Category("General")]
    [Browsable(true)]
    public string? InstanceName { get; set; }

    [Category("General")] 
    [Browsable(true)]
    public Guid InstanceId { get; set; } = Guid.Empty;


    [Category("General")]
    public Guid TenantId { get; set; }

    [Category("Deployment")]
    [DisplayName("Deployment Type")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public MesDeploymentTypes DeploymentType { get; set; }

    [Category("Deployment")]
    [DisplayName("MES Remote Actor Path")]
    public string? MesRemoteActorPath { get; set; }

    [Category("Deployment")]
    public string? ClassName { get; set; }

    [Category("Deployment")] 
    [DisplayName("Is Valid Remote MES Configuration")] 
    [JsonIgnore] 
    public bool IsValidRemoteMesConfig => DeploymentType == MesDeploymentTypes.Remote  && !string.IsNullOrWhiteSpace(MesRemoteActorPath);

    [Category("Integration")]
    [DisplayName("MQ Consumer")]
    [Description("Consumer configuration which is responsible for collecting machine data from the specified broker")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public MesMqConsumerConfig Consumer { get; set; } = new();

    [Category("Integration")]
    [DisplayName("MQ Publisher")]
    [Description("Publisher configuration which is responsible for publishing MES events to specified broker")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public MesMqPublisherConfig Publisher { get; set; } = new();

    [Category("Behavior")]
    [DisplayName("Counters Slices")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public MesCounterSliceConfig CounterSlice { get; set; } = new();

    [Category("Stores")]
    [DisplayName("Store Type")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public StateStoreTypes DataStoreType { get; set; }

    [Category("Stores")]
    [DisplayName("Database Store")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public DbMesDataStoreConfig DbDataStore { get; set; } = new(); 

    [Category("Stores")]
    [DisplayName("EasyThings State Store")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public EasyThingsMesDataStoreConfig EasyThingsDataStore { get; set; } = new();

    [Category("Offline Data Sync")]
    [DisplayName("Sync Service Type")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public StateSyncServiceTypes StateSyncServiceType { get; set; }

    /// <summary>
    /// Any sync service type other than None turns this on. It is hidden from the property grid.
    /// </summary>
    [Browsable(false)]
    public bool ShouldSyncState => StateSyncServiceType != StateSyncServiceTypes.None;

    [Category("Offline Data Sync")]
    [DisplayName("EasyThings Sync Service")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public EasyThingsMesSyncConfig EasyThingsSync { get; set; } = new();
    
    [Category("Offline Data Sync")]
    [DisplayName("Database Sync Service")]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public SyncDbConfig DbSync { get; set; } = new();

    [Category("Behavior")]
    [DisplayName("Heartbeat Interval (ms)")]
    public int? HeartbeatIntervalInMilliseconds { get; set; } = 1000;

    /// <summary>
    /// Both ids start as Guid.Empty, so a fresh config fails this check until the tenant and the
    /// instance are both set.
    /// </summary>
    public bool IsTenantAndInstanceValid() 
        => TenantId != Guid.Empty && InstanceId != Guid.Empty;
    
}
