/*
 * Data-store API authenticator that adds no behavior of its own and hands the client config to its
 * base.
 */
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.NightWatch.Models.EasyThings;

namespace Lorvilio.Mes.DataStore.EasyMesApi
{
    public class EasyThingsMesDataStoreApiAuthenticator : ApiAuthenticatorBase
    {
        public EasyThingsMesDataStoreApiAuthenticator(EasyThingsMesDataStoreClientConfig clientConfig) : base(clientConfig)
        {
        }
    }
}
