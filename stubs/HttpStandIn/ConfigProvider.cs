// Stand-in of the REST configuration provider of the data collector (NightWatch.Provider): serves the
// file given by --config-file PATH, re-read on each request, so editing the file changes the MD5.
// GET /config answers the file's bytes; GET /config/md5 the lowercase hex MD5 of those bytes (what
// Lorvilio.NightWatch.Commons.Configuration.Services.NwConfigLoader compares for ShouldReload).
using System.Security.Cryptography;

namespace HttpStandIn;

public static class ConfigProvider
{
    public static void Map(WebApplication app)
    {
        var path = app.Configuration["config-file"];

        app.MapGet("/config", () => File.Exists(path)
            ? Results.Bytes(File.ReadAllBytes(path), "application/json")
            : Results.NotFound());
        app.MapGet("/config/md5", () => File.Exists(path)
            ? Results.Text(Convert.ToHexStringLower(MD5.HashData(File.ReadAllBytes(path))))
            : Results.NotFound());
    }
}
