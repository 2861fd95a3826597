using Flurl.Http;
using Lorvilio.NightWatch.Commons.Flurl;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.Wems.ApiClient;

/// <summary>
/// Routes of the WEMS data collector configuration API, relative to the settings' BaseUrl (ABP style,
/// the tenant goes in the X-Tenant-Id header, the bearer token in Authorization).
/// GET {config}/{configId}/published answers the published configuration;
/// GET {config}/{configId}/check?currentVersion=V answers 204 while V is still the published version,
/// otherwise the published configuration.
/// </summary>
public static class WemsApiEndpoints
{
    public const string DataCollectorConfig = "api/app/wems-data-collector-config";
    public const string Published = "published";
    public const string Check = "check";
}

/// <summary>
/// Reads the published data collector configuration from WEMS.
/// </summary>
public class WemsDataCollectorConfigApi
{
    private readonly IFlurlClient _client;
    private readonly string _baseUrl;

    public WemsDataCollectorConfigApi(WemsApiClientSettings settings)
    {
        _client = WemsHttp.CreateClient(settings);
        _baseUrl = settings.BaseUrl;
    }

    public async Task<DataCollectorConfig> GetPublishedVersionAsync(string token, Guid tenantId, Guid configId)
    {
        var config = await Request(token, tenantId, configId, WemsApiEndpoints.Published)
            .GetJsonAsync<DataCollectorConfig>();
        config?.EnsureDeviceTypes();
        return config;
    }

    /// <summary>
    /// Null while currentVersion is still the published version, otherwise the published configuration.
    /// </summary>
    public async Task<DataCollectorConfig?> CheckVersionAsync(string token, Guid tenantId, Guid configId, string? currentVersion)
    {
        var response = await Request(token, tenantId, configId, WemsApiEndpoints.Check)
            .SetQueryParam("currentVersion", currentVersion)
            .GetAsync();
        if (response.StatusCode == 204)
            return null;

        var config = await response.GetJsonAsync<DataCollectorConfig>();
        config?.EnsureDeviceTypes();
        return config;
    }

    private IFlurlRequest Request(string token, Guid tenantId, Guid configId, string action)
        => _client.Request(_baseUrl, WemsApiEndpoints.DataCollectorConfig, configId, action)
            .WithOAuthBearerToken(token)
            .WithTenantId(tenantId)
            .WithSystemTextJson();
}
