using Lorvilio.EasyMes.Client.Api;
using Lorvilio.NightWatch.Models.Sinks;

namespace Lorvilio.Mes.DataStore.WemsSinkApiClient;

/// <summary>
/// Authenticator of the EasyThings sink API; all sign-in behaviour comes from ApiAuthenticatorBase,
/// configured by the sink's identity client.
/// </summary>
public class EasyThingsSinkApiAuthenticator : ApiAuthenticatorBase
{
    public EasyThingsSinkApiAuthenticator(EasyThingsDataSinkClientConfig clientConfig) : base(clientConfig)
    {
    }
}
