using Backend.Tests.Sinks;
using HttpStandIn;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Backend.Tests.MesJobs;

// The run MesApi (DataStoreType EasyMesApi) from the program's start; what the EasyMes API
// stand-in received is read back from its recorder.
public class MesApiStoreJobTests
{
    [Fact]
    public async Task Readings_published_to_the_mes_line_become_calls_to_the_easymes_api()
    {
        await using var api = StandIn.Build(new[] { "--urls", "http://127.0.0.1:0", "--data", Directory.CreateTempSubdirectory("standin-").FullName });
        await api.StartAsync();
        var url = api.Urls.First();
        await using var run = new MesLineHost("MesApi");
        await run.StartAsync($"--Mes:EasyThingsDataStore:BaseUrl={url}",
            $"--Mes:EasyThingsDataStore:IdentityClient:TokenEndpoint={url}/connect/token");

        var recorder = api.Services.GetRequiredService<Recorder>();
        // The body is matched as text: it must contain the Count uid and CurrentValue 5 written
        // with no spaces.
        await SinkTestHost.Until(() => recorder.For("/api/app/core-mes-counter-slice-data/counter-status")
                .Any(r => r.Method == "PUT" && r.Body.Contains(MesLineHost.Count.ToString()) && r.Body.Contains("\"CurrentValue\":5")),
            () => run.Publish("Count", 5));
    }
}
