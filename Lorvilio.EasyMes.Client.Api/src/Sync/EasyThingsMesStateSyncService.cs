using System.Runtime.CompilerServices;
using Flurl;
using Flurl.Http;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Configuration;
using Lorvilio.NightWatch.Commons.Flurl;

namespace Lorvilio.Mes.Sync.EasyMes;

/// <summary>
/// Pushes locally stored MES records to the EasyMes API, one route per record kind.
/// </summary>
public class EasyThingsMesStateSyncService : IMesStateSyncService
{
    private readonly EasyThingsMesSyncConfig _config;
    private readonly EasyThingsStateSyncApiAuthenticator _apiAuthenticator;

    public EasyThingsMesStateSyncService(EasyThingsMesSyncConfig config, EasyThingsStateSyncApiAuthenticator apiAuthenticator)
    {
        _config = config;
        _apiAuthenticator = apiAuthenticator;
    }

    /// <summary>
    /// The API updates the record whose id is the DTO's RemoteId, or creates one, and answers its id.
    /// </summary>
    public async Task<Guid> SyncAsync<TDto>(TDto input, CancellationToken cancellationToken = default)
        where TDto : IStateSyncDtoBase
    {
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl.AppendPathSegment(StoreApiEndpoints.Sync.For(input.EntityType), false);

        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PutJsonAsync(input, cancellationToken: cancellationToken)
                .ReceiveJson<ApiResult<IdModel>>());

        return result.Data.Id;
    }

    public async Task<bool> DeleteAsync<TDto>(Guid remoteId, CancellationToken cancellationToken = default)
        where TDto : class, IStateSyncDtoBase
    {
        // The record kind is a property of the DTO type; an uninitialized instance reads it.
        var entityType = ((TDto)RuntimeHelpers.GetUninitializedObject(typeof(TDto))).EntityType;
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl
            .AppendPathSegment(StoreApiEndpoints.Sync.For(entityType), false)
            .AppendPathSegment(remoteId);

        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .DeleteAsync(cancellationToken: cancellationToken)
                .ReceiveJson<ApiResult<bool>>());

        return result.Status.Success && result.Data;
    }
}
