/*
 * Implements the work order store over HTTP, and every call has the same shape. It gets a bearer
 * token and joins the endpoint to the configured base URL. It adds the token and the tenant id and
 * runs the request under a retry policy built with 3. The five reads share GetJsonAsync, which
 * turns a query object into query parameters; the writes post or put JSON. Most methods return
 * only the envelope's Data, while CreateOrUpdateAsync also checks the envelope's status.
 */
using AutoMapper;
using Flurl;
using Flurl.Http;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.Model.Dto.WorkOrder;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Commons.Flurl;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.WorkOrder;

namespace Lorvilio.Mes.DataStore.EasyMesApi.Stores
{
    public class EasyThingsMesWorkOrderDataStore : IWorkOrderDataStore
    {
        private readonly EasyThingsMesDataStoreConfig _config;
        private readonly EasyThingsMesDataStoreApiAuthenticator _apiAuthenticator;
        private readonly IMapper _mapper;

        public EasyThingsMesWorkOrderDataStore(EasyThingsMesDataStoreConfig config, EasyThingsMesDataStoreApiAuthenticator apiAuthenticator)
        {
            _config = config;
            _apiAuthenticator = apiAuthenticator;
            _mapper = MapperProvider.Instance.Mapper;
        }

        /// <summary>
        /// One order matched by number, unit, reading definition and kind; null Data when none is
        /// open.
        /// </summary>
        public async Task<MesWorkOrderDto> GetAsync(MesWorkOrderGetDto input, CancellationToken cancellationToken = default)
            => (await GetJsonAsync<ApiResult<MesWorkOrderDto>>(StoreApiEndpoints.WorkOrder.Get, input)).Data;

        public async Task<MesWorkOrderDto> GetCurrentAsync(MesWorkOrderGetCurrentDto input, CancellationToken cancellationToken = default)
            => (await GetJsonAsync<ApiResult<MesWorkOrderDto>>(StoreApiEndpoints.WorkOrder.GetCurrent, input)).Data;

        /// <summary>
        /// The same list type serves ProcessOrderSignal, which closes these orders, and
        /// ProcessStockCycle, which updates their cycle.
        /// </summary>
        public async Task<List<MesWorkOrderDto>> GetAllUnfinishedAsync(MesWorkOrderGetAllUnfinishedDto input, CancellationToken cancellationToken = default)
            => (await GetJsonAsync<ApiResultList<MesWorkOrderDto>>(StoreApiEndpoints.WorkOrder.GetAllUnfinished, input)).Data;

        /// <summary>
        /// The anonymous object gives the query names tenantId and instanceId from the two
        /// parameter names.
        /// </summary>
        public async Task<List<MesWorkOrderDto>> GetAnyUnfinishedAsync(Guid tenantId, Guid instanceId, CancellationToken cancellationToken = default)
            => (await GetJsonAsync<ApiResultList<MesWorkOrderDto>>(StoreApiEndpoints.WorkOrder.GetAnyUnfinished, new { tenantId, instanceId })).Data;

        /// <summary>
        /// The id goes into the path, so the query argument is null.
        /// </summary>
        public async Task<MesWorkOrderDto> GetByIdAsync(Guid id, CancellationToken cancellationToken = default)
            => (await GetJsonAsync<ApiResult<MesWorkOrderDto>>(StoreApiEndpoints.WorkOrder.GetById(id), null)).Data;

        /// <summary>
        /// Maps the reading and adds the order flags and the stock cycle; the server takes the
        /// order number from the reading's value.
        /// </summary>
        public async Task<MesWorkOrderDto> CreateAsync(ReadingPayload input, MesWorkOrderCreateDto dto, CancellationToken cancellationToken = default)
        {
            // The token is fetched before the payload is mapped; the mapped payload then holds the
            // reading's own facts.
            var token = await _apiAuthenticator.AuthenticateAsync();
            var payload = _mapper.Map<NwReadingPayload>(input);
            // These six assignments override whatever the mapper left on the same properties, so
            // the dto alone decides the order kind, the unit state and the stock cycle.
            payload.IsUnitOn = dto.IsUnitOn;
            payload.IsWorkOrder = dto.IsWorkOrder;
            payload.IsStock = dto.IsStock;
            payload.StockCycle = dto.StockCycle;
            payload.StockCycleType = dto.StockCycleType;
            payload.StockCycleDurationType = dto.StockCycleDurationType;

            var url = _config.BaseUrl.AppendPathSegment(StoreApiEndpoints.WorkOrder.Create_Post, false);
            return (await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PostJsonAsync(payload)
                .ReceiveJson<ApiResult<MesWorkOrderDto>>())).Data;
        }

        /// <summary>
        /// Sends the external orders as they are; true when the server reports that a record changed.
        /// </summary>
        public async Task<bool> CreateOrUpdateAsync(List<MesExternalWorkOrderPayload> workOrders)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            // The list goes in a single PUT, so every order in it shares one request and one
            // result.
            var url = _config.BaseUrl.AppendPathSegment(StoreApiEndpoints.WorkOrder.CreateOrUpdateExternal_Put, false);
            var result = await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PutJsonAsync(workOrders)
                .ReceiveJson<ApiResult<bool>>());
            // Returns true only when the status reports success and Data is true, so a successful
            // call whose Data is false returns false.
            return result.Status.Success && result.Data;
        }

        public async Task<MesWorkOrderDto> UpdateAsync(MesWorkOrderDto input, CancellationToken cancellationToken = default)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            // The order is sent whole, so any field changed on it before the call, such as the end
            // time or stock cycle, goes with it.
            var url = _config.BaseUrl.AppendPathSegment(StoreApiEndpoints.WorkOrder.Update_Put, false);
            return (await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PutJsonAsync(input)
                .ReceiveJson<ApiResult<MesWorkOrderDto>>())).Data;
        }

        /// <summary>
        /// The query object's public properties become query string parameters; nulls are left out.
        /// </summary>
        private async Task<T> GetJsonAsync<T>(string endpoint, object query)
        {
            var token = await _apiAuthenticator.AuthenticateAsync();
            var url = _config.BaseUrl.AppendPathSegment(endpoint, false);
            // The retry delegate builds the request again on each attempt from the same url and
            // token.
            return await Utils
                .BuildRetryPolicy(3)
                .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .SetQueryParams(query, NullValueHandling.Ignore)
                .GetJsonAsync<T>());
        }
    }
}
