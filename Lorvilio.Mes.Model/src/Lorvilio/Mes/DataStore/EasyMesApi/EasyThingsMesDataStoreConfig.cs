/*
 * Adds a ping switch and a nested identity-client config to EasyThingsApiConfig.
 */
using Lorvilio.NightWatch.Models.EasyThings;
using System.ComponentModel;

namespace Lorvilio.Mes.DataStore.EasyMesApi; 

public class EasyThingsMesDataStoreConfig : EasyThingsApiConfig {
    public bool PingEnabled { get; set; }
    
    /// <summary>
    /// Lets property-grid editors expand the nested client settings inline.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public EasyThingsMesDataStoreClientConfig IdentityClient { get; set; } = new();
}
