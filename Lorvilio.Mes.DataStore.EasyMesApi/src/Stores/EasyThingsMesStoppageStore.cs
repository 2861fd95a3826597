/*
 * Implements the stoppage data store by forwarding each operation to a remote HTTP API through
 * Flurl. Every method follows the same sequence. It gets a bearer token from the authenticator,
 * builds the URL from the configured base URL and a path in StoreApiEndpoints.Stoppage, and sends
 * the request with that token and the configured tenant id inside a retry policy from Utils.
 * Create and update calls send JSON bodies with POST or PUT, while lookups pass their criteria as
 * query parameters. Each response is unwrapped from its ApiResult or ApiResultList envelope by
 * returning its Data.
 */
using AutoMapper;
using Flurl;
using Flurl.Http;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Dto;
using Lorvilio.Mes.Model.Dto.Stoppage;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Commons.Flurl;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.DataStore.EasyMesApi.Stores;

public class EasyThingsMesStoppageStore : IStoppageDataStore
{
    private readonly EasyThingsMesDataStoreConfig _config;
    private readonly EasyThingsMesDataStoreApiAuthenticator _apiAuthenticator;
    /// <summary>
    /// Only CreateStoppageAsync uses this, to turn the incoming reading into the payload type the
    /// API expects.
    /// </summary>
    private readonly IMapper _mapper;

    public EasyThingsMesStoppageStore(
        EasyThingsMesDataStoreConfig config,
        EasyThingsMesDataStoreApiAuthenticator apiAuthenticator)
    {
        _config = config;
        _apiAuthenticator = apiAuthenticator;
        // The mapper is taken from MapperProvider rather than passed to the constructor, so
        // callers cannot supply their own mapping configuration.
        _mapper = MapperProvider.Instance.Mapper;
    }

    public async Task<MesStoppageSliceDto> CreateSliceFromStoppageAsync(MesStoppageSliceCreateFromStoppageDto input, CancellationToken cancellationToken = default)
    {
        // The token is fetched once, before the retry policy starts, so every retry attempt reuses
        // the same bearer token.
        var token = await _apiAuthenticator.AuthenticateAsync();
        // Passing false appends the endpoint path without full encoding, so slashes inside it stay
        // path separators instead of becoming %2F.
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Stoppage.CreateSliceFromStoppage_Post, false)
            ;

        // The lambda covers both sending the request and reading and deserializing the JSON reply,
        // so a failure while parsing the response reaches the same policy as a failed send.
        var result  = await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PostJsonAsync(input)
                .ReceiveJson<ApiResult<MesStoppageSliceDto>>()
                );

        // Only the envelope's Data is returned, and any other fields of the ApiResult are dropped
        // here.
        return result.Data;
    }

    public async Task<MesStoppageDto> CreateStoppageAsync(ReadingPayload input, MesStoppageCreateDto dto,
        CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        // AutoMapper first copies the reading into NwReadingPayload, and the five assignments
        // below then overwrite those fields with the stoppage values from dto. For example, if the
        // mapped payload had IsPlanned false and dto.IsPlanned is true, true is sent.
        var payload = _mapper.Map<NwReadingPayload>(input);
        // Only these five dto fields reach the API, and no other member of MesStoppageCreateDto is
        // sent with this request.
        payload.IsUnitOn = dto.IsUnitOn;
        payload.IsPlanned = dto.IsPlanned;
        payload.PlannedDurationMilliseconds = dto.PlannedDurationMilliseconds;
        payload.TriggeredBy = dto.TriggeredBy;
        payload.Priority = dto.Priority;
        
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Stoppage.CreateStoppage_Post, false)
            ;

        var result  = await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PostJsonAsync(payload)
                .ReceiveJson<ApiResult<MesStoppageDto>>()
            );
        
        return result.Data;
        
    }

    public async Task<MesStoppageSliceDto> CreateStoppageSliceAsync(MesStoppageSliceCreateDto input, CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Stoppage.CreateStoppageSlice_Post, false)
            ;

        var result  = await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PostJsonAsync(input)
                .ReceiveJson<ApiResult<MesStoppageSliceDto>>()
            );

        return result.Data;
    }

    public async Task<MesStoppageDto?> GetNextStoppageAsync(MesStoppageGetNextDto input, CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Stoppage.GetNextStoppage, false)
            ;

        // SetQueryParams turns the public properties of input into query string parameters, so the
        // criteria object's property names become the parameter names the API receives.
        var result  = await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .SetQueryParams(input)
                .GetJsonAsync<ApiResult<MesStoppageDto?>>()
             );

        // Data is declared nullable here, and a null value is passed straight to the caller.
        return result.Data;
    }

    public async Task<MesStoppageSliceDto?> GetUnfinishedSliceAsync(MesStoppageGetUnfinishedSliceDto input, CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Stoppage.GetUnfinishedSlice, false)
            ;

        var result  = await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .SetQueryParams(input)
                .GetJsonAsync<ApiResult<MesStoppageSliceDto?>>()
            );
        return result.Data;
    }

    public async Task<List<MesStoppageSliceDto>> GetUnfinishedSlicesAsync(Guid tenantId, Guid instanceId, Guid? unitUid,
        CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Stoppage.GetUnfinishedSlices, false)
            ;

        // tenantId and instanceId are non-nullable Guids, so they are always in the query.
        // NullValueHandling.Remove drops unitUid when it is null. For example, with unitUid null
        // the query carries only tenantId and instanceId.
        var result  =   await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .SetQueryParam("tenantId", tenantId, NullValueHandling.Remove)
                .SetQueryParam("instanceId", instanceId, NullValueHandling.Remove)
                .SetQueryParam("unitUid", unitUid, NullValueHandling.Remove)
                .GetJsonAsync<ApiResultList<MesStoppageSliceDto>>()
           );
        return result.Data;
    }

    public async Task<MesStoppageSliceDto> GetUnfinishedSliceForUnitAsync(MesUnitCriteriaDto input, CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Stoppage.GetUnfinishedSliceForUnit, false);

        // The query is built from the unit criteria object in the same way as the other lookups,
        // and the reply is read as a single slice envelope.
        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .SetQueryParams(input)
                .GetJsonAsync<ApiResult<MesStoppageSliceDto>>()
             );
        return result.Data;
    }

    public async Task<MesStoppageDto?> GetUnfinishedStoppageAsync(MesStoppageGetUnfinishedDto input, CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Stoppage.GetUnfinishedStoppage, false)
            ;

        var result  = await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .SetQueryParams(input)
                .GetJsonAsync<ApiResult<MesStoppageDto?>>()
            );

        return result.Data;
    }

    public async Task<List<MesStoppageDto>> GetUnfinishedStoppagesAsync(Guid tenantId, Guid instanceId, Guid? unitUid,
        CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Stoppage.GetUnfinishedStoppages, false)
            ;

        // The query is built the same way as in GetUnfinishedSlicesAsync, but the reply is read as
        // a list of stoppages rather than slices.
        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .SetQueryParam("tenantId", tenantId, NullValueHandling.Remove)
                .SetQueryParam("instanceId", instanceId, NullValueHandling.Remove)
                .SetQueryParam("unitUid", unitUid, NullValueHandling.Remove)
                .GetJsonAsync<ApiResultList<MesStoppageDto>>()
            );

        return result.Data;
    }

    public async Task<MesStoppageSliceDto?> UpdateSliceAsync(MesStoppageSliceDto input,
        CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Stoppage.UpdateSlice_Put, false)
            ;

        // The whole slice is sent as the PUT body and the URL has no id segment, so the body is
        // the only data sent for the update.
        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PutJsonAsync(input)
                .ReceiveJson<ApiResult<MesStoppageSliceDto>>()
            );

        return result.Data;
    }

    public async Task<MesStoppageDto?> UpdateStoppageAsync(MesStoppageDto input, CancellationToken cancellationToken = default)
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Stoppage.UpdateStoppage_Put, false)
            ;
        // As in UpdateSliceAsync, the entire stoppage is sent as the PUT body, and the envelope's
        // Data is returned to the caller.
        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(async () => await url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PutJsonAsync(input)
                .ReceiveJson<ApiResult<MesStoppageDto>>()
                );
        return result.Data;
    }
}
