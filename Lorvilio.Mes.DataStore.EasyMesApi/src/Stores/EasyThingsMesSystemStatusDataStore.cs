/*
 * Reports and queries the running state of an MES instance through the remote API: marking it
 * started, sending heartbeats, and reading when it was last seen online. Each method
 * authenticates, appends a fixed path under api/app/core-mes-mes-state, and sends the request with
 * the token and the configured tenant id inside the retry policy from Utils. The two reporting
 * calls post the tenant id, the instance id and a UTC timestamp, and they discard the IdModel that
 * comes back. The query returns the timestamp held in the response envelope.
 */
using Flurl;
using Flurl.Http;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Commons.Flurl;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.Mes.DataStore.EasyMesApi.Stores;

public class EasyThingsMesSystemStatusDataStore : IMesSystemStatusDataStore
{
    private readonly EasyThingsMesDataStoreConfig _config;
    private readonly EasyThingsMesDataStoreApiAuthenticator _apiAuthenticator;

    public EasyThingsMesSystemStatusDataStore(EasyThingsMesDataStoreConfig config,
        EasyThingsMesDataStoreApiAuthenticator apiAuthenticator)
    {
        _config = config;
        _apiAuthenticator = apiAuthenticator;
    }
    
    public async Task PerformStartAsync(Guid tenantId, Guid instanceId)
    {
        // The timestamp is taken before authenticating and outside the retry lambda. Every attempt
        // therefore sends the moment the call began, not the time of the attempt that succeeds.
        var now = NwTimeService.UtcNow;
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment("api/app/core-mes-mes-state/set-mes-started", false)
            ;
        await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PostJsonAsync(new { tenantId, instanceId, time = now })
                .ReceiveJson<ApiResult<IdModel>>()
            );
    }

    public async Task HeartbeatAsync(Guid tenantId, Guid instanceId)
    {
        var now = NwTimeService.UtcNow;
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment("api/app/core-mes-mes-state/report-heartbeat", false)
            ;
        await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PostJsonAsync(new { tenantId, instanceId, time = now })
                .ReceiveJson<ApiResult<IdModel>>()
            );
    }


    public async Task<DateTimeOffset?> GetLastHeartbeatAsync(Guid tenantId, Guid instanceId)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment("api/app/core-mes-mes-state/last-seen-online", false)
            ;
        
        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .SetQueryParam("tenantId", tenantId, NullValueHandling.Remove)
                .SetQueryParam("instanceId", instanceId, NullValueHandling.Remove)
                .GetJsonAsync<ApiResult<DateTimeOffset?>>()
            );

        // A null Data is returned unchanged, so the caller gets a null DateTimeOffset.
        return result.Data;
    }
}
