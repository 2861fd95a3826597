/*
 * Pushes MES definitions (devices, units and reading definitions) to the remote API from a device
 * model hierarchy, a data collector configuration or a data reading result. Each SaveAsync maps
 * its input into DTOs and awaits three helpers one item at a time. The helpers skip anything
 * already in the shared MesDefinitionsCache, otherwise PUT it under the retry policy, and add it
 * to the cache when the API reports success. Devices go out before their units, and units before
 * their reading definitions.
 */
using AutoMapper;
using Flurl;
using Flurl.Http;
using Microsoft.Extensions.Logging;
using Lorvilio.EasyMes.Client.Api;
using Lorvilio.Mes.Model;
using Lorvilio.Mes.Model.Dto.Definitions;
using Lorvilio.Mes.Model.Stores;
using Lorvilio.NightWatch.Commons.Flurl;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Mes;

namespace Lorvilio.Mes.DataStore.EasyMesApi.Stores;

public class EasyThingsMesDefinitionsDataStore(
    EasyThingsMesDataStoreConfig config,
    EasyThingsMesDataStoreApiAuthenticator apiAuthenticator,
    MesDefinitionsCache cache,
    ILogger<EasyThingsMesDefinitionsDataStore> log
) : IDefinitionsDataStore
{
    #region Dependency Properties

    private readonly EasyThingsMesDataStoreConfig _config = config;
    private readonly EasyThingsMesDataStoreApiAuthenticator _apiAuthenticator = apiAuthenticator;
    private readonly MesDefinitionsCache _cache = cache;
    private readonly ILogger<EasyThingsMesDefinitionsDataStore> _log = log;
    private readonly IMapper _mapper = MapperProvider.Instance.Mapper;

    #endregion

    #region Concrete Interface Implementations

    /// <summary>
    /// Walks the hierarchy depth first: the device, then each unit immediately followed by that
    /// unit's reading definitions.
    /// </summary>
    public async Task<bool> SaveAsync(MesDeviceModelHierarchy? model)
    {
        if (model is null) return false;

        try {
            var mappedInput = MesDeviceDto.Create(model);
            await _SaveDeviceAsync(mappedInput);

            foreach (var unitModelHierarchy in model.Units)
            {
                var mappedUnitInput = MesUnitDto.Create(unitModelHierarchy);
                await _SaveUnitAsync(mappedUnitInput);

                foreach (var readingDefModel in unitModelHierarchy.ReadingDefs)
                {
                    var mappedReadingDefInput = MesReadingDefDto.Create(readingDefModel);
                    await _SaveReadingDefAsync(mappedReadingDefInput);
                }
            }

            // True only means nothing threw. The helpers' results are discarded, so an item
            // skipped as cached or answered with an unsuccessful status still counts as saved.
            return true;   
        } catch (Exception ex) {
            _log.LogError(ex, "EasyThingsMesDefinitionsDataStore: Failed to save definitions from device model hierarchy to EasyThings");
            return false;
        }
    }

    /// <summary>
    /// Unlike the hierarchy overload, this one sends in passes: every device from the config, then
    /// every unit, then every reading definition.
    /// </summary>
    public async Task<bool> SaveAsync(DataCollectorConfig? config)
    {
        if (config is null) return false;

        try {
            var mappedInputs = MesDeviceDto.Create(config);
            foreach (var mappedInput in mappedInputs)
            {
                await _SaveDeviceAsync(mappedInput);
            }

            var mappedInputs2 = MesUnitDto.Create(config);
            foreach (var mappedInput in mappedInputs2)
            {
                await _SaveUnitAsync(mappedInput);
            }

            var mappedInputs3 = MesReadingDefDto.Create(config);
            foreach (var mappedInput in mappedInputs3)
            {
                await _SaveReadingDefAsync(mappedInput);
            }

            return true;
        } catch (Exception ex) {
            _log.LogError(ex, "EasyThingsMesDefinitionsDataStore: Failed to save definitions from data collector configuration to EasyThings");
            return false;
        }

    }

    /// <summary>
    /// A reading result maps to a single device but may yield several units and reading
    /// definitions, which are sent after it in two passes.
    /// </summary>
    public async Task<bool> SaveAsync(DataReadingResult? payload)
    {
        if (payload is null) return false;

        try {
            var mappedInput = MesDeviceDto.Create(payload);
            await _SaveDeviceAsync(mappedInput);

            var mappedInputs = MesUnitDto.Create(payload);
            foreach (var mappedUnitInput in mappedInputs)
            {
                await _SaveUnitAsync(mappedUnitInput);
            }

            var mappedInputs2 = MesReadingDefDto.Create(payload);
            foreach (var mappedReadingDefInput in mappedInputs2)
            {
                await _SaveReadingDefAsync(mappedReadingDefInput);
            }

            return true;
        } catch (Exception ex) {
            _log.LogError(ex, "EasyThingsMesDefinitionsDataStore: Failed to save definitions from data readings to EasyThings");
            return false;
        }
    }

    #endregion

    #region Helpers

    private async Task<bool> _SaveDeviceAsync(MesDeviceDto model)
    {
        var cacheItem = model.CreateDeviceCacheItem();
        // A cache hit returns false without any HTTP call, the same value as a rejected request,
        // so the two cases can't be told apart from the result.
        if (_cache.Contains(cacheItem)) return false;

        // A token is requested for every uncached item, before the retry policy, and each retry
        // attempt reuses it.
        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl.AppendPathSegment(StoreApiEndpoints.Definitions.Device);

        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PutJsonAsync(model)
                .ReceiveJson<ApiResult<IdModel>>()
            );

        // Only a successful status is cached, so an item the API rejected is sent again by the
        // next SaveAsync that maps to it.
        if (result.Status.Success) {
            _cache.Add(cacheItem);
        }
        return result.Status.Success;
    }

    private async Task<bool> _SaveUnitAsync(MesUnitDto model)
    {
        var cacheItem = model.CreateUnitCacheItem();
        // Same skip, PUT and cache-on-success steps as the device helper, against the unit
        // endpoint with the unit's own cache item.
        if (_cache.Contains(cacheItem)) return false;

        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl.AppendPathSegment(StoreApiEndpoints.Definitions.Unit);

        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PutJsonAsync(model)
                .ReceiveJson<ApiResult<IdModel>>()
            );

        if (result.Status.Success) {
            _cache.Add(cacheItem);
        }

        return result.Status.Success;
    }

    private async Task<bool> _SaveReadingDefAsync(MesReadingDefDto model)
    {
        var cacheItem = model.CreateReadingDefCacheItem();
        // The item built by CreateReadingDefCacheItem decides which reading definitions count as
        // already saved and are not sent again.
        if (_cache.Contains(cacheItem)) return false;

        var token = await _apiAuthenticator.AuthenticateAsync();
        var url = _config.BaseUrl.AppendPathSegment(StoreApiEndpoints.Definitions.ReadingDef);

        var result = await Utils.BuildRetryPolicy()
            .ExecuteAsync(() => url
                .WithOAuthBearerToken(token.Token)
                .WithTenantId(_config)
                .PutJsonAsync(model)
                .ReceiveJson<ApiResult<IdModel>>()
            );
        
        if (result.Status.Success) {
            _cache.Add(cacheItem);
        }

        return result.Status.Success;
    }

    #endregion
}
