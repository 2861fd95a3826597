using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.Model.Configuration;

namespace Lorvilio.Mes.Sync.EasyMes;

/// <summary>
/// Authenticator of the state sync service, configured by the sync client settings.
/// </summary>
public class EasyThingsStateSyncApiAuthenticator : ApiAuthenticatorBase
{
    public EasyThingsStateSyncApiAuthenticator(EasyThingsMesSyncClientConfig clientConfig) : base(clientConfig)
    {
    }
}
