/*
 * Client for the alert and signal endpoints of the data-store API. Each method gets a bearer token
 * once and builds the URL from the configured base. It then runs the request inside a retry policy
 * with the token and tenant id attached, and returns the Data of the response envelope. Reading
 * payloads are first mapped through the shared mapper, so IsUnitOn, which the source lacks, can be
 * set from the caller's argument.
 */
using AutoMapper;
using Flurl;
using Flurl.Http;
using Polly;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.Mes.Model.Dto.Alert;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Commons.Flurl;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.DataStore.EasyMesApi.Stores
{
    public class EasyThingsMesAlertDataStore : IAlertDataStore
    {
        private readonly EasyThingsMesDataStoreConfig _config;
        private readonly EasyThingsMesDataStoreApiAuthenticator _apiAuthenticator;
        private readonly IMapper _mapper;
        /// <summary>
        /// The mapper comes from the process-wide singleton rather than from injection, so every
        /// store shares one validated configuration.
        /// </summary>
        public EasyThingsMesAlertDataStore(EasyThingsMesDataStoreConfig config, EasyThingsMesDataStoreApiAuthenticator apiAuthenticator)
        {
            _config = config;
            _apiAuthenticator = apiAuthenticator;
            _mapper = MapperProvider.Instance.Mapper;
        }

        public async Task<MesAlertDto> CreateAlertAsync(ReadingPayload input, bool? isUnitOn, CancellationToken cancellationToken = default)
        {
            // The token is fetched once, outside the retry, so every attempt reuses it.
            var token = await _apiAuthenticator.AuthenticateAsync();
            var payload = _mapper.Map<NwReadingPayload>(input);
            payload.IsUnitOn = isUnitOn;
            var url = _config
                .BaseUrl
                .AppendPathSegment("api/app/core-mes-alert-data/alert");
            // Only the HTTP call sits inside the retry lambda, and the mapped payload and URL are
            // computed once. The envelope's Data is returned without looking at its Status.
            return (await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PostJsonAsync(payload)
                .ReceiveJson<ApiResult<MesAlertDto>>())).Data;

        }

        /// <summary>
        /// Same as CreateAlertAsync, except that it posts to the signal path instead of the alert
        /// path.
        /// </summary>
        public async Task<MesAlertDto> CreateSignalAsync(ReadingPayload input, bool? isUnitOn, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            var payload = _mapper.Map<NwReadingPayload>(input);
            payload.IsUnitOn = isUnitOn;
            var url = _config
                .BaseUrl
                .AppendPathSegment("api/app/core-mes-alert-data/signal");
            return (await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PostJsonAsync(payload)
                .ReceiveJson<ApiResult<MesAlertDto>>())).Data;

        }

        public async Task<MesAlertDto> GetByIdAsync(Guid id, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();

            // The path is produced by StoreApiEndpoints.Alert.GetById for this id, not written
            // inline like the other paths.
            var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Alert.GetById(id));
            return (await Utils
            .BuildRetryPolicy(3)
            .ExecuteAsync(() => url
            .WithOAuthBearerToken(token.Token)
            .WithTenantId(_config)
            .GetJsonAsync<ApiResult<MesAlertDto>>())).Data;
        }

        public async Task<MesAlertDto> GetSignalStartAsync(MesAlertGetSignalStartDto input, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _config
                    .BaseUrl
                    .AppendPathSegment("api/app/core-mes-alert-data/signal-start");
            // The input DTO is sent as query-string parameters built from its properties, not as a
            // request body.
            return (await Utils
                    .BuildRetryPolicy(3)
                    .ExecuteAsync(() => url
                    .WithOAuthBearerToken(token.Token)
                    .WithTenantId(_config)
                    .SetQueryParams(input)
                    .GetJsonAsync<ApiResult<MesAlertDto>>())).Data;
        }



        public async Task<MesAlertDto> UpdateAsync(MesAlertDto input, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();

            var url = _config
                    .BaseUrl
                    .AppendPathSegment("api/app/core-mes-alert-data");
            // An update is sent as a PUT of the whole DTO to the collection path, with no id in
            // the URL.
            return (await Utils
                    .BuildRetryPolicy(3)
                    .ExecuteAsync(() => url
                    .WithOAuthBearerToken(token.Token)
                    .WithTenantId(_config)
                    .PutJsonAsync(input)
                    .ReceiveJson<ApiResult<MesAlertDto>>())).Data;
        }
    }

}
