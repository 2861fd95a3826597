/*
 * Checks the OPC UA sink by writing mapped readings to a server whose node values live in a JSON
 * device image file. That file is named after the endpoint's host and port and sits in the folder
 * given by OPCUA_DEVICE_IMAGE_DIR.
 */
using System.Text.Json.Nodes;
using Backend.Tests.Collectors;
using Xunit;

namespace Backend.Tests.Sinks;

public class OpcUaSinkTests
{
    /// <summary>Mapped reading values are converted to the target node's type and written into the device image.</summary>
    [Fact]
    public async Task MappedReadings_AreWrittenToTheirNodes()
    {
        const string variable = "OPCUA_DEVICE_IMAGE_DIR", file = "127.0.0.1_48410.json";
        // Both nodes start at zero, so the wait below ends only once the sink has written 42.5.
        DeviceImages.Write(variable, file, """{ "nodes": { "ns=2;s=Press.Energy": 0.0, "ns=2;s=Press.EnergyRounded": 0 } }""");
        using var host = new SinkTestHost($$"""
            "OpcUaSinks": [ { "Uid": "{{Guid.NewGuid()}}", "Name": "plc", "Url": "opc.tcp://127.0.0.1:48410", "WriteValues": [
              { "SourceUid": "{EnergyUid}", "TargetNodeId": "ns=2;s=Press.Energy", "TargetDataType": "Double" },
              { "SourceUid": "{EnergyUid}", "TargetNodeId": "ns=2;s=Press.EnergyRounded", "TargetDataType": "Int32" } ] } ]
            """);
        JsonNode Node(string id) => JsonNode.Parse(File.ReadAllText(Path.Combine(Environment.GetEnvironmentVariable(variable), file)))!["nodes"]![id]!["value"];

        host.PublishReadings(("energy", 42.5));
        await SinkTestHost.Until(() => Node("ns=2;s=Press.Energy")?.GetValue<double>() == 42.5);

        // The same 42.5 mapped to the Int32 node is expected to read back as 42 after conversion
        // to the target type.
        Assert.Equal(42, Node("ns=2;s=Press.EnergyRounded")!.GetValue<long>());
    }
}
