/*
 * Checks whether the data-store API can be reached. It authenticates, then calls a ping endpoint
 * with the bearer token and tenant id, and reports the success flag from the response. Any
 * exception along the way, from authentication or from HTTP, becomes false, so callers get a plain
 * yes or no.
 */
using Flurl;
using Flurl.Http;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Flurl;

namespace Lorvilio.Mes.DataStore.EasyMesApi
{
    public class EasyThingsMesPingService : IPingService
    {
        private readonly EasyThingsMesDataStoreConfig _config;
        private readonly EasyThingsMesDataStoreApiAuthenticator _apiAuthenticator;
        public string Name => nameof(EasyThingsMesPingService);

        public EasyThingsMesPingService(EasyThingsMesDataStoreConfig config, EasyThingsMesDataStoreApiAuthenticator apiAuthenticator)
        {
            _config = config;
            _apiAuthenticator = apiAuthenticator;
        }

        public async Task<bool> PingAsync()
        {

            // The catch also covers Flurl's exception for a non-success HTTP status, so a 401 or a
            // 500 reads as false instead of throwing.
            try
            {
                var token = await _apiAuthenticator.AuthenticateAsync();
                var result = await _config.BaseUrl.AppendPathSegment("api/app/wems-definitions/ping")
                                          .WithOAuthBearerToken(token.Token)
                                          .WithTenantId(_config)
                                          .GetJsonAsync<ApiResult<MesPingResultDto>>();

                return result.Status.Success;
            }
            catch
            {
                return false;
            }

        }



    }
}
