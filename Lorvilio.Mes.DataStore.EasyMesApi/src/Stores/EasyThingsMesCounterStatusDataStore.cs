/*
 * Stores and fetches a counter status over one REST endpoint, with a PUT carrying a JSON body to
 * create or update and a GET carrying query parameters to read. Each call takes a token from the
 * authenticator and runs the request under the Utils retry policy with the bearer token and the
 * config's tenant id. It returns the Data of the ApiResult envelope without checking its status.
 */
using AutoMapper;
using Flurl;
using Flurl.Http;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Commons.Flurl;

namespace Lorvilio.Mes.DataStore.EasyMesApi.Stores;

public class EasyThingsMesCounterStatusDataStore(
    EasyThingsMesDataStoreConfig config,
    EasyThingsMesDataStoreApiAuthenticator apiAuthenticator
) : ICounterStatusDataStore
{
    #region Dependency Properties

    private readonly EasyThingsMesDataStoreConfig _config = config;
    private readonly EasyThingsMesDataStoreApiAuthenticator _apiAuthenticator = apiAuthenticator;
    private readonly IMapper _mapper = MapperProvider.Instance.Mapper;

    #endregion

    #region Concrete Interface Implementations

    public async Task<MesCounterStatusDto?> CreateOrUpdateAsync(MesCounterStatusCreateOrUpdateDto input, CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl.AppendPathSegment("api/app/core-mes-counter-slice-data/counter-status");

        // The token is obtained once, before the retry policy runs, so every attempt reuses it.
        // The lambda rebuilds the whole request, so each attempt sends it anew.
        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PutJsonAsync(input)
                .ReceiveJson<ApiResult<MesCounterStatusDto>>()
            );

        return result.Data;
    }

    public async Task<MesCounterStatusDto?> GetAsync(MesCounterStatusGetDto input, CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl.AppendPathSegment("api/app/core-mes-counter-slice-data/counter-status");

        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .SetQueryParams(input, NullValueHandling.Ignore)
                .GetJsonAsync<ApiResult<MesCounterStatusDto>>()
            );

        return result.Data;
    }

    #endregion
}
