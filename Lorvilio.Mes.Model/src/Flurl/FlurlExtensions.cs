using Flurl.Http;
using Lorvilio.NightWatch.Models.EasyThings;

namespace Lorvilio.NightWatch.Commons.Flurl;

/// <summary>
/// The overload for API configurations; it sits here because the Commons assembly does not see
/// EasyThingsApiConfig.
/// </summary>
public static class EasyThingsApiConfigFlurlExtensions
{
    public static IFlurlRequest WithTenantId(this IFlurlRequest request, EasyThingsApiConfig config)
    {
        return request.WithTenantId(config.TenantId);
    }
}
