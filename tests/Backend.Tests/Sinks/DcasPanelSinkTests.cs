/*
 * Checks that the DCAS panel sink connects over TCP to the configured address and writes a mapped
 * reading as one pipe-separated line.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using Xunit;

namespace Backend.Tests.Sinks;

public class DcasPanelSinkTests
{
    [Fact]
    public async Task MappedReading_IsSentToThePanelAsATaggedLine()
    {
        // Port 0 lets the OS pick a free port, which is read back from LocalEndpoint for the sink
        // config.
        var panel = new TcpListener(IPAddress.Loopback, 0);
        panel.Start();
        using var host = new SinkTestHost($$"""
            "DcasPanelSinks": [ { "Uid": "{{Guid.NewGuid()}}", "Name": "panel", "IpAddress": "127.0.0.1", "Port": {{((IPEndPoint)panel.LocalEndpoint).Port}},
              "WriteValues": [ { "SourceUid": "{EnergyUid}", "TargetTag": "ENERGY_1" } ] } ]
            """);

        host.PublishReadings(("energy", 42.5));
        using var connection = await panel.AcceptTcpClientAsync().WaitAsync(TimeSpan.FromSeconds(20));
        // ReadToEndAsync completes only when the sink closes the connection. The line then ends
        // with a number, which the test matches only as \d+.
        var line = await new StreamReader(connection.GetStream(), Encoding.UTF8).ReadToEndAsync();
        panel.Stop();

        Assert.Matches(@"^NGTWTCH\|ENERGY_1\|42\.5\|\d+$", line);
    }
}
