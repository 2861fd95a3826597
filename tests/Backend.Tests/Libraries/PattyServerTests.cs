/*
 * Runs a Patty server on a free loopback port with a single handler and drives it with HttpClient,
 * checking that the one handler answers both a GET and a PUT.
 */
using System.Net;
using System.Net.Sockets;
using Quanotra.Tools.Patty.Server;
using Quanotra.Tools.Patty.Server.Interfaces;
using Xunit;

namespace Backend.Tests.Libraries
{
    // Patty server, one handler for GET and PUT, on loopback.
    public class PattyServerTests
    {
        /// <summary>
        /// A shared client whose five-second timeout keeps an unresponsive server from stalling the
        /// test.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        private static async Task RunServer(Func<IPattyRequest, IPattyResponse, Task> handler, Func<string, Task> body)
        {
            // Binding to port 0 makes the OS choose a free port. The port is read and the probe
            // released so the server can bind to it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var server = new PattyFactory().CreateServer(handler);
            server.Start("127.0.0.1", port);
            using var stop = new CancellationTokenSource();
            // Listen runs in the background until the token is cancelled. The callback passed here
            // ignores what it receives.
            var listening = server.Listen(stop.Token, _ => { });
            try
            {
                await body($"http://127.0.0.1:{port}");
            }
            finally
            {
                // Cancel comes before the wait so that Listen can end. The wait is capped at five
                // seconds and its result is not checked.
                stop.Cancel();
                // Listen ends (with a PattyException) once the token stops the listener.
                await Task.WhenAny(listening, Task.Delay(TimeSpan.FromSeconds(5)));
            }
        }

        [Fact]
        public Task Serves_get_and_put_through_one_handler() => RunServer(
            (request, response) =>
            {
                // Echoes the verb, the URL with its query and the body, so each part of the
                // request can be checked in the response text.
                response.WriteLine($"{request.Verb} {request.Url} {request.Data()}");
                response.Terminate(HttpStatusCode.Accepted);
                return Task.CompletedTask;
            },
            async baseUrl =>
            {
                var get = await Client.GetAsync(baseUrl + "/a?x=1");
                Assert.Equal(HttpStatusCode.Accepted, get.StatusCode);
                Assert.Equal("Get /a?x=1", (await get.Content.ReadAsStringAsync()).Trim());

                var put = await Client.PutAsync(baseUrl + "/b", new StringContent("{\"v\":2}"));
                Assert.Equal("Put /b {\"v\":2}", (await put.Content.ReadAsStringAsync()).Trim());
            });
    }
}
