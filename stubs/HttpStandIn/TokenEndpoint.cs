// Stand-in OAuth2 token endpoint (client credentials): POST /connect/token answers a bearer token
// for any client id and secret that are both present, and 401 otherwise.
namespace HttpStandIn;

public static class TokenEndpoint
{
    public static void Map(WebApplication app)
    {
        app.MapPost("/connect/token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            if (string.IsNullOrEmpty(form["client_id"]) || string.IsNullOrEmpty(form["client_secret"]))
                return Results.Json(new { error = "invalid_client" }, statusCode: 401);
            return Results.Json(new
            {
                access_token = $"token-{form["client_id"]}-{Guid.NewGuid():N}",
                token_type = "Bearer",
                expires_in = 3600
            });
        });
    }
}
