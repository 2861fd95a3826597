/*
 * Runs PlcDataCollector (S7) and LibPlcDataCollector against raw byte images kept in JSON files,
 * one per host and port, in the directories named by the environment variables. Reading
 * definitions give an address either inside their name or through separate fields. The asserts fix
 * the decoded value for each data type. A definition without any address must raise an error and
 * be left out of the result while the others still arrive. The LibPlc test places an EtherNet/IP
 * device and a Modbus device in one collector and waits for each separately.
 */
using Lorvilio.NightWatch.DataCollector.LibPlc;
using Lorvilio.NightWatch.DataCollector.Simens;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.LibPlc;
using Lorvilio.NightWatch.Models.Plc;
using Xunit;
using static Backend.Tests.Collectors.DeviceImages;

namespace Backend.Tests.Collectors;

// Siemens S7 and LibPlc tags against the stand-ins' device images (S7_DEVICE_IMAGE_DIR, LIBPLC_DEVICE_IMAGE_DIR).
public class PlcDataCollectorTests
{
    [Fact]
    public async Task S7_readings_are_decoded_from_the_addresses_in_their_names_or_fields()
    {
        // Each memory area is a hex byte string keyed by its area name. Reading addresses index
        // into these bytes, and spaces only group bytes for reading.
        Write("S7_DEVICE_IMAGE_DIR", "127.0.0.1_10201.json", """
            { "areas": {
                "DB1": "02 00 FFFE 3FC00000 C0100000 2405011020301234 07E8050103 0A141E 00000000 0A03414243 00000000000000",
                "M": "00000000000000000000 1234", "T": "0000 1025", "C": "0000 0000 0123", "I": "08" } }
            """);
        // Most names carry their address, such as data block, memory word, timer, counter or input
        // bit. "Pressure" takes its address from the PlcDataType, PlcDataBlock and Address fields
        // instead. "Unaddressed" has neither and is expected to fail.
        var device = Device(10201,
            new ReadingDefinition { Name = "DB1.DBX0.1", DataType = NwDataTypes.Bit_S7 },
            new ReadingDefinition { Name = "Pressure", DataType = NwDataTypes.Int_S7, PlcDataType = PlcDataTypes.DataBlock, PlcDataBlock = 1, Address = 2 },
            new ReadingDefinition { Name = "DB1.DBD4", DataType = NwDataTypes.Real_S7, PlcArraySize = 2 },
            new ReadingDefinition { Name = "DB1.DBB12", DataType = NwDataTypes.DateTime_S7 },
            new ReadingDefinition { Name = "DB1.DBB20", DataType = NwDataTypes.DateTimeLong_S7 },
            new ReadingDefinition { Name = "DB1.DBB32", DataType = NwDataTypes.S7String_S7 },
            new ReadingDefinition { Name = "MW10", DataType = NwDataTypes.Word_S7 },
            new ReadingDefinition { Name = "T1", DataType = NwDataTypes.Timer_S7 },
            new ReadingDefinition { Name = "C2", DataType = NwDataTypes.Counter_S7 },
            new ReadingDefinition { Name = "I0.3", DataType = NwDataTypes.Bit_S7 },
            new ReadingDefinition { Name = "Unaddressed", DataType = NwDataTypes.Int_S7 });
        // The argument order here is (config, 1, null), unlike the OPC UA collector's (config,
        // null, 1).
        using var collector = new PlcDataCollector(ConfigFor(DataCollectorTypes.PlcS7, device), 1, null);
        var kit = new CollectorTestKit(collector);

        await collector.CollectInBackground();
        var result = await kit.WaitFor(r => r.Readings.Count > 0);

        Assert.Equal(new object[] { 1d }, Values(result, "DB1.DBX0.1"));
        Assert.Equal(new object[] { -2d }, Values(result, "Pressure"));
        // PlcArraySize 2 reads two consecutive reals starting at the named address, giving two
        // values.
        Assert.Equal(new object[] { 1.5d, -2.25d }, Values(result, "DB1.DBD4"));
        // DateTime_S7 keeps milliseconds, while DateTimeLong_S7 is expected here to resolve only
        // to whole seconds.
        Assert.Equal(new object[] { new DateTime(2024, 5, 1, 10, 20, 30, 123) }, Values(result, "DB1.DBB12"));
        Assert.Equal(new object[] { new DateTime(2024, 5, 1, 10, 20, 30) }, Values(result, "DB1.DBB20"));
        Assert.Equal(new object[] { "ABC" }, Values(result, "DB1.DBB32"));
        Assert.Equal(new object[] { 4660d }, Values(result, "MW10"));
        Assert.Equal(new object[] { 2500d }, Values(result, "T1"));   // S5TIME 025 x 100 ms
        Assert.Equal(new object[] { 123d }, Values(result, "C2"));
        Assert.Equal(new object[] { 1d }, Values(result, "I0.3"));
        // Ten of the eleven definitions come back, because the failing one is dropped rather than
        // failing the whole pass.
        Assert.Equal(10, result.Readings.Count);
        // ^1 is the last definition, "Unaddressed", and the error is matched by its Uid.
        Assert.Contains(kit.Errors, e => e.ReadingDefUid == device.UnitGroups[0].Units[0].ReadingDefinitions[^1].Uid);
    }

    [Fact]
    public async Task LibPlc_tags_are_decoded_little_endian_for_ab_eip_and_big_endian_for_modbus()
    {
        // Tags are keyed "path|name". The EtherNet/IP device's readings use path "1,0", and the
        // two images are written in the byte order the test name gives for each protocol.
        Write("LIBPLC_DEVICE_IMAGE_DIR", "127.0.0.1_10202.json", """
            { "tags": { "1,0|Counter": "2A000000", "1,0|Speeds": "0000C03F 00002040", "1,0|Recipe": "03000000 4D4958", "1,0|Flags": "05" } }
            """);
        Write("LIBPLC_DEVICE_IMAGE_DIR", "127.0.0.1_10203.json", """{ "tags": { "|hr10": "0000002A" } }""");
        // ArrayStartIdx 0 to ArrayEndIdx 2 is inclusive and yields three flags.
        var logix = Device(10202,
            new ReadingDefinition { Name = "Counter", DataType = NwDataTypes.DInt_AB },
            new ReadingDefinition { Name = "Speeds", DataType = NwDataTypes.RealArray_AB },
            new ReadingDefinition { Name = "Recipe", DataType = NwDataTypes.String_AB },
            new ReadingDefinition { Name = "Flags", DataType = NwDataTypes.BoolArray_AB, ArrayStartIdx = 0, ArrayEndIdx = 2 },
            new ReadingDefinition { Name = "Missing", DataType = NwDataTypes.DInt_AB });
        // An empty Path gives the key "|hr10", which matches the Modbus image.
        var modbus = Device(10203, new ReadingDefinition { Name = "hr10", DataType = NwDataTypes.DInt_AB, Path = "" });
        modbus.LibPlcClientConfig = new LibPlcClientConfig { Protocol = LibPlcProtocols.modbus_tcp };
        using var collector = new LibPlcDataCollector(ConfigFor(DataCollectorTypes.LibPlc, logix, modbus), 1, null);
        var kit = new CollectorTestKit(collector);

        await collector.CollectInBackground();
        // Results arrive per device, so the test waits for each device's result separately.
        var fromLogix = await kit.WaitFor(r => r.DeviceUid == logix.Uid);
        var fromModbus = await kit.WaitFor(r => r.DeviceUid == modbus.Uid);

        Assert.Equal(new object[] { 42d }, Values(fromLogix, "Counter"));
        Assert.Equal(new object[] { 1.5d, 2.5d }, Values(fromLogix, "Speeds"));
        Assert.Equal(new object[] { "MIX" }, Values(fromLogix, "Recipe"));
        Assert.Equal(new object[] { 1d, 0d, 1d }, Values(fromLogix, "Flags"));
        // Four of the five definitions arrive; "Missing" has no tag in the image and is reported
        // as an error instead.
        Assert.Equal(4, fromLogix.Readings.Count);
        Assert.Contains(kit.Errors, e => e.Message.Contains("'Missing'"));
        Assert.Equal(new object[] { 42d }, Values(fromModbus, "hr10"));
    }
}
