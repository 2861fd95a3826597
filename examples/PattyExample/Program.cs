using System.Net;
using Quanotra.Tools.Patty.Server;
using Quanotra.Tools.Patty.Server.Exceptions;

// Patty: a small HTTP server on 127.0.0.1 that calls one handler for every GET and PUT request.
// Try: curl http://127.0.0.1:8085/hello   and   curl -X PUT -d '{"a":1}' http://127.0.0.1:8085/items
var port = args.Length > 0 ? int.Parse(args[0]) : 8085;
var server = new PattyFactory().CreateServer((request, response) =>
{
    Console.WriteLine($"{request.Verb} {request.Url} {request.Data()}");
    if (request.Verb == PattyVerbs.Put)
        response.WriteLine($"stored {request.Data()} at {request.Url}");
    else
        response.WriteLine(new { url = request.Url, time = DateTime.UtcNow });
    response.Terminate(HttpStatusCode.OK);
    return Task.CompletedTask;
});
server.Start("127.0.0.1", port);
Console.WriteLine($"Patty serves http://127.0.0.1:{port}/ (Ctrl+C to stop)");

using var stop = new CancellationTokenSource();
Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Cancel(); };
try
{
    await server.Listen(stop.Token, error => Console.WriteLine($"invalid request: {error.Message}"));
}
catch (PattyException) when (stop.IsCancellationRequested)
{
    // Listen ends with a PattyException once the token has stopped the listener.
}
