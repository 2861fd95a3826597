/*
 * Implements the test production store over HTTP. Each method gets a bearer token from the
 * authenticator and joins an endpoint path to the configured base URL. It then adds the token and
 * the tenant id and runs the request under a retry policy built with 3. Each method returns only
 * the Data of the ApiResult envelope, so callers get the record or null and never the status.
 * Readings are mapped to NwReadingPayload before they are posted.
 */
using AutoMapper;
using Flurl;
using Flurl.Http;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.Model.Dto.TestProd;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Commons.Flurl;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.DataStore.EasyMesApi.Stores
{
    public class EasyThingsMesTestProductionDataStore : ITestProductionDataStore
    {
        private readonly EasyThingsMesDataStoreConfig _config;
        private readonly EasyThingsMesDataStoreApiAuthenticator _apiAuthenticator;
        private readonly IMapper _mapper;

        public EasyThingsMesTestProductionDataStore(EasyThingsMesDataStoreConfig config, EasyThingsMesDataStoreApiAuthenticator apiAuthenticator)
        {
            _config = config;
            _apiAuthenticator = apiAuthenticator;
            // The mapper is taken from the shared MapperProvider instance, not passed into the
            // constructor.
            _mapper = MapperProvider.Instance.Mapper;
        }

        /// <summary>
        /// The endpoint helper puts the id into the path, so this request adds no query parameters.
        /// </summary>
        public async Task<MesTestProductionDto> GetByIdAsync(Guid id, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            // Passing false to AppendPathSegment encodes only illegal characters and keeps
            // slashes, so an endpoint path with several segments stays intact.
            var url = _config.BaseUrl.AppendPathSegment(StoreApiEndpoints.TestProduction.GetById(id), false);
            return (await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .GetJsonAsync<ApiResult<MesTestProductionDto>>())).Data;
        }

        /// <summary>
        /// The open test production period of the unit and index; null Data when there is none.
        /// </summary>
        public async Task<MesTestProductionDto> GetSignalStartAsync(MesTestProductionGetSignalStartDto input, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _config.BaseUrl.AppendPathSegment(StoreApiEndpoints.TestProduction.GetSignalStart, false);
            // Each non-null property of the request becomes a query parameter, so a reading with a
            // null Index sends only tenant, instance and unit.
            return (await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .SetQueryParams(input, NullValueHandling.Ignore)
                .GetJsonAsync<ApiResult<MesTestProductionDto>>())).Data;
        }

        public async Task<MesTestProductionDto> CreateSignalAsync(ReadingPayload input, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            // The payload is mapped once, outside the retry delegate, so each attempt posts the
            // same object.
            var payload = _mapper.Map<NwReadingPayload>(input);
            var url = _config.BaseUrl.AppendPathSegment(StoreApiEndpoints.TestProduction.CreateSignal_Post, false);
            return (await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PostJsonAsync(payload)
                .ReceiveJson<ApiResult<MesTestProductionDto>>())).Data;
        }

        public async Task<MesTestProductionDto> UpdateAsync(MesTestProductionDto input, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _config.BaseUrl.AppendPathSegment(StoreApiEndpoints.TestProduction.Update_Put, false);
            // The record is sent as it is in the PUT body, and the envelope's Data is the server's
            // copy of it.
            return (await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PutJsonAsync(input)
                .ReceiveJson<ApiResult<MesTestProductionDto>>())).Data;
        }
    }
}
