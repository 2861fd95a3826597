using Flurl.Http;
using Flurl.Http.Configuration;

namespace Lorvilio.NightWatch.Commons.Flurl;

public static class FlurlExtensions
{
    /// <summary>Serialise/deserialise with System.Text.Json and <see cref="JsonConstants.Default"/>.</summary>
    public static IFlurlRequest WithSystemTextJson(this IFlurlRequest request)
        => request.WithSettings(s => s.JsonSerializer = new DefaultJsonSerializer(JsonConstants.Default()));

    /// <summary>Sends the tenant as the "X-Tenant-Id" request header.</summary>
    public static IFlurlRequest WithTenantId(this IFlurlRequest request, Guid tenantId)
        => request.WithHeader("X-Tenant-Id", tenantId.ToString());
}
