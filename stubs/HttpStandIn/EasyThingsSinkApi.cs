// Stand-in of the EasyThings sink API: the POST routes the EasyThings sink's EasyThingsSinkApiClient
// calls (paths of Lorvilio.Mes.DataStore.WemsSinkApiClient.EasyThingsSinkApiEndpoints.PublishValues:
// collector config, numeric/guid/date-time/string value DTOs, work orders). A call needs a bearer
// token (from TokenEndpoint) and a non-empty tenant in the X-Tenant-Id header (401/400 otherwise); it is
// answered ABP-style { status: { success: true }, data: true }. The bodies stay in the Recorder:
// recorder.For(EasyThingsSinkApi.Base + "numeric-values") etc.
namespace HttpStandIn;

public static class EasyThingsSinkApi
{
    public const string Base = "/api/app/wems-sink/";

    public static void Map(WebApplication app)
    {
        foreach (var route in new[] { "devices", "numeric-values", "guid-values", "date-time-values", "string-values", "work-orders" })
            app.MapPost(Base + route, (HttpRequest request) =>
            {
                if (!request.Headers.Authorization.ToString().StartsWith("Bearer ", StringComparison.Ordinal))
                    return Results.Json(new { status = new { success = false }, error = new { message = "unauthorized" } }, statusCode: 401);
                if (!Guid.TryParse(request.Headers["X-Tenant-Id"], out var tenantId) || tenantId == Guid.Empty)
                    return Results.Json(new { status = new { success = false }, error = new { message = "X-Tenant-Id header missing or empty" } }, statusCode: 400);
                return Results.Json(new { status = new { success = true }, data = true });
            });
    }
}
