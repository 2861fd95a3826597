/*
 * Client for the counter-slice endpoints of the data-store API: creating a slice, listing slices
 * and fetching the last one. Every method authenticates once and appends a path taken from
 * StoreApiEndpoints.Counter. It then runs the request in a retry policy with the bearer token and
 * tenant id, and returns the Data of the response envelope.
 */
using AutoMapper;
using Flurl;
using Flurl.Http;
using Polly;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.Mes.Model.Dto.Counter;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Commons.Flurl;

namespace Lorvilio.Mes.DataStore.EasyMesApi.Stores
{
    public class EasyThingsMesCounterSliceDataStore : ICounterSliceDataStore
    {
        private readonly EasyThingsMesDataStoreConfig _config;
        private readonly EasyThingsMesDataStoreApiAuthenticator _apiAuthenticator;
        private readonly IMapper _mapper;
        public EasyThingsMesCounterSliceDataStore(EasyThingsMesDataStoreConfig config, EasyThingsMesDataStoreApiAuthenticator apiAuthenticator)
        {
            _config = config;
            _apiAuthenticator = apiAuthenticator;
            _mapper = MapperProvider.Instance.Mapper;
        }

        public async Task<MesCounterSliceDto> CreateSliceAsync(MesCounterSliceCreateDto input, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _config
                .BaseUrl
                .AppendPathSegment(StoreApiEndpoints.Counter.Create_Post);
            // The create DTO is posted as JSON, and the token obtained above is reused on every
            // attempt.
            return (await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PostJsonAsync(input)
                .ReceiveJson<ApiResult<MesCounterSliceDto>>())).Data;

        }

        /// <summary>
        /// Unlike the other methods, this name has no Async suffix, though it is asynchronous like
        /// them.
        /// </summary>
        public async Task<List<MesCounterSliceDto>> GetAll(MesCounterSliceGetAllDto input, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _config
                .BaseUrl
                .AppendPathSegment(StoreApiEndpoints.Counter.GetAll);
            // Query parameters come from the properties of the input DTO. The list envelope type,
            // ApiResultList, carries the collection in its Data.
            return (await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                    .WithOAuthBearerToken(token.Token)
                    .WithTenantId(_config)
                    .SetQueryParams(input)
                    .GetJsonAsync<ApiResultList<MesCounterSliceDto>>())).Data;
        }

        public async Task<MesCounterSliceDto> GetLastAsync(MesCounterSliceGetLastDto input, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _config
                .BaseUrl
                .AppendPathSegment(StoreApiEndpoints.Counter.GetLast);
            // Uses the same query-string pattern as GetAll but expects the single-item envelope
            // back.
            return (await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                    .WithOAuthBearerToken(token.Token)
                    .WithTenantId(_config)
                    .SetQueryParams(input)
                    .GetJsonAsync<ApiResult<MesCounterSliceDto>>())).Data;
        }
    }
}
