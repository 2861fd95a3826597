// Stand-in of the WEMS data collector configuration API (the routes Lorvilio.Wems.ApiClient calls):
// serves the configuration in the JSON file given by --wems-config PATH, re-read on each request.
// Its published version is the file's "Version", or the file's MD5 when it has none. Answers 401
// without a bearer token and 404 when the config id or the X-Tenant-Id header does not match the file.
using System.Security.Cryptography;
using System.Text.Json.Nodes;

namespace HttpStandIn;

public static class WemsApi
{
    private const string Api = "/api/app/wems-data-collector-config/{configId:guid}/";

    public static void Map(WebApplication app)
    {
        var path = app.Configuration["wems-config"];

        app.MapGet(Api + "published", (Guid configId, HttpRequest r) => Answer(path, configId, r, null));
        app.MapGet(Api + "check", (Guid configId, HttpRequest r) => Answer(path, configId, r, r.Query["currentVersion"].ToString()));
    }

    private static IResult Answer(string path, Guid configId, HttpRequest r, string currentVersion)
    {
        if (!r.Headers.Authorization.ToString().StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            return Results.Unauthorized();
        if (string.IsNullOrEmpty(path) || !File.Exists(path))
            return Results.NotFound();

        var raw = File.ReadAllBytes(path);
        var config = JsonNode.Parse(raw)!.AsObject();
        var uid = config.FirstOrDefault(p => p.Key.Equals("Uid", StringComparison.OrdinalIgnoreCase)).Value?.ToString();
        var tenant = config.FirstOrDefault(p => p.Key.Equals("TenantId", StringComparison.OrdinalIgnoreCase)).Value?.ToString();
        if (!Guid.TryParse(uid, out var u) || u != configId || !Guid.TryParse(tenant, out var t)
            || !Guid.TryParse(r.Headers["X-Tenant-Id"].ToString(), out var header) || t != header)
            return Results.NotFound();

        var versionKey = config.FirstOrDefault(p => p.Key.Equals("Version", StringComparison.OrdinalIgnoreCase)).Key ?? "Version";
        var version = config[versionKey]?.ToString();
        if (string.IsNullOrEmpty(version))
            config[versionKey] = version = Convert.ToHexStringLower(MD5.HashData(raw));

        return currentVersion == version ? Results.NoContent() : Results.Text(config.ToJsonString(), "application/json");
    }
}
