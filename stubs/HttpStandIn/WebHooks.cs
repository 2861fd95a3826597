// Stand-in receiver for outgoing web hooks (MS Teams incoming webhook, generic web hook, Azure
// Event Grid topic): POST /hooks/{name} answers 200 with "1" (as Teams does) to anything; POST
// /hooks/{name}/basic/{user}/{password} answers 401 unless the request carries that basic auth.
// The Recorder keeps every post for the test to read back.
using System.Text;

namespace HttpStandIn;

public static class WebHooks
{
    public static void Map(WebApplication app)
    {
        app.MapPost("/hooks/{name}", () => Results.Text("1"));
        app.MapPost("/hooks/{name}/basic/{user}/{password}", (HttpRequest request, string user, string password) =>
            request.Headers.Authorization.ToString() == "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{user}:{password}"))
                ? Results.Text("1")
                : Results.StatusCode(401));
    }
}
