/*
 * An empty subtype of EasyThingsApiClientConfig that adds no members of its own.
 */
using Lorvilio.NightWatch.Models.EasyThings;

namespace Lorvilio.Mes.DataStore.EasyMesApi;

public class EasyThingsMesDataStoreClientConfig : EasyThingsApiClientConfig {
    
}
