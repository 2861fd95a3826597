/*
 * Runs ModbusDataCollector over TCP and SerialComDataCollector over Modbus RTU against Modbus
 * slaves served by DeviceStandIns. The tests check how holding registers are decoded into readings
 * and how a slave that never answers is reported. Config and Device build the collector JSON with
 * $$ raw strings, where double braces interpolate; retries are off and each device polls every 300
 * ms.
 */
using Lorvilio.NightWatch.DataCollector.Modbus;
using Lorvilio.NightWatch.DataCollector.SerialCom;
using Lorvilio.NightWatch.Models;
using Xunit;

namespace Backend.Tests.Collectors;

// Modbus TCP and Modbus RTU (on a serial port) against stubs/ModbusDevice.
public class ModbusDataCollectorTests
{
    // Slave 1: 1234 | float 3.14159 (0x4049 0x0FDB) | 65535 | U32 65538 (0x0001 0x0002) | 7 8 9 10 | 0x1234
    private const string Registers = """{ "slaves": { "1": { "holding_registers": [1234, 16457, 4059, 65535, 1, 2, 7, 8, 9, 10, 4660] } } }""";

    private static string Config(string type, string devices) => $$"""
        { "Type": "{{type}}", "TenantId": "{{Guid.NewGuid()}}", "ModbusRetryPolicy": { "RetryCount": 0 },
          "DeviceGroups": [ { "Name": "Line 1", "Devices": [ {{devices}} ] } ] }
        """;

    /// <summary>
    /// uid[..4] takes the first four characters for the device name; connection is a JSON fragment
    /// ending in a comma.
    /// </summary>
    private static string Device(string uid, string connection, string units) => $$"""
        { "Uid": "{{uid}}", "Name": "Press {{uid[..4]}}", "PollIntervalInMilliseconds": 300, {{connection}}
          "UnitGroups": [ { "Name": "Presses", "Units": [ {{units}} ] } ] }
        """;

    [Fact]
    public async Task Reads_holding_registers_decoded_by_data_type_scaled_and_sliced()
    {
        using var devices = new DeviceStandIns();
        var port = devices.ModbusTcp(Registers);
        // Worked values from Registers: Speed is 1234 / 10 = 123.4, and Pressure comes from words
        // 16457 and 4059. Offset is 65535 read as S16, which gives -1. Total comes from words 1
        // and 2 as 65538; times 2 plus 1 gives 131077.
        var config = CollectorTestKit.Load(Config("ModbusTcp", Device("00000000-0000-0000-0000-000000000001", $$""" "IpAddress": "127.0.0.1", "PortNo": {{port}}, """, """
            { "Name": "Press 1", "UnitId": 1, "ReadingDefinitions": [
              { "Name": "Speed", "DataType": "U16", "Address": 0, "Divisor": 10 },
              { "Name": "Pressure", "DataType": "Float", "Address": 1 },
              { "Name": "Offset", "DataType": "S16", "Address": 3 },
              { "Name": "Total", "DataType": "U32", "Address": 4, "Multiplier": 2, "Constant": 1 },
              { "Name": "Bins", "DataType": "U16", "Address": 6, "ArrayStartIdx": 1, "ArrayEndIdx": 3 } ] }
            """)));
        using var collector = new ModbusDataCollector(config, config.DataCollectIntervalInSeconds, null, null);
        var kit = new CollectorTestKit(collector);

        await collector.CollectInBackground();
        var result = await kit.WaitFor(r => r.Readings.Count > 0);

        double Value(string name) => (double)Assert.IsType<NumericReading>(CollectorTestKit.Reading(result, name)).Values.Single().Value;
        Assert.Equal(123.4, Value("Speed"), 6);
        Assert.Equal(3.14159, Value("Pressure"), 5);
        Assert.Equal(-1d, Value("Offset"));
        Assert.Equal(131077d, Value("Total"));
        // Bins starts at address 6, which holds 7, so indexes 1 to 3 pick 8, 9 and 10 and keep
        // those indexes.
        Assert.Equal(new (int?, object)[] { (1, 8d), (2, 9d), (3, 10d) }, CollectorTestKit.Reading(result, "Bins").Values.Select(v => (v.Index, v.Value)));
        Assert.Empty(kit.Errors);
    }

    [Fact]
    public async Task A_slave_that_does_not_answer_raises_OnError_and_the_others_are_still_read()
    {
        using var devices = new DeviceStandIns();
        var port = devices.ModbusTcp(Registers);
        var connection = $$""" "IpAddress": "127.0.0.1", "PortNo": {{port}}, """;
        // Both devices share one TCP slave process. Unit 1 is configured there and unit 7 is not,
        // so only the second device times out.
        var config = CollectorTestKit.Load(Config("ModbusTcp",
            Device("00000000-0000-0000-0000-000000000001", connection, """{ "Name": "Press 1", "UnitId": 1, "ReadingDefinitions": [ { "Name": "Speed", "DataType": "U16" } ] }""") + "," +
            Device("00000000-0000-0000-0000-000000000002", connection, """{ "Name": "Press 2", "UnitId": 7, "ReadingDefinitions": [ { "Name": "Speed", "DataType": "U16" } ] }""")));
        var (good, silent) = (Guid.Parse("00000000-0000-0000-0000-000000000001"), Guid.Parse("00000000-0000-0000-0000-000000000002"));
        using var collector = new ModbusDataCollector(config, null, null, null);
        var kit = new CollectorTestKit(collector);

        await collector.CollectInBackground();
        await kit.WaitFor(_ => kit.Errors.Any(e => e.DeviceUid == silent));
        var error = kit.Errors.First(e => e.DeviceUid == silent);

        Assert.IsType<TimeoutException>(error.Exception.InnerException);
        // The error names the reading definition that failed, not only the device.
        Assert.NotNull(error.ReadingDefUid);
        // A later result for the good device shows it is still polled, while the silent device
        // never yields a result.
        await kit.WaitFor(r => r.DeviceUid == good && r.CreatedOn > error.OccuredOn);
        Assert.DoesNotContain(kit.Results, r => r.DeviceUid == silent);
    }

    [Fact]
    public async Task Reads_over_modbus_rtu_on_the_devices_serial_port_and_reports_a_silent_unit()
    {
        using var devices = new DeviceStandIns();
        // The RTU slave has unit 1 only and sits on a socat pair; the collector opens the returned
        // end as its ComPort.
        var comPort = devices.ModbusRtu("""{ "slaves": { "1": { "holding_registers": [65535, 65534, 4660] } } }""");
        // Unit a2 asks for unit id 9, which the slave lacks, and that produces the silent-unit
        // error.
        var config = CollectorTestKit.Load(Config("SerialCom", Device("00000000-0000-0000-0000-000000000003",
            $$""" "ComPort": "{{comPort}}", "SerialPortConfg": { "BaudRate": 19200, "Parity": "None", "DataBits": 8, "StopBits": "One" }, """, """
            { "Uid": "00000000-0000-0000-0000-0000000000a1", "Name": "Oven 1", "UnitId": 1, "ReadingDefinitions": [
              { "Name": "Count", "DataType": "S32", "Address": 0 },
              { "Name": "Level", "DataType": "U8", "Address": 2 } ] },
            { "Uid": "00000000-0000-0000-0000-0000000000a2", "Name": "Oven 2", "UnitId": 9, "ReadingDefinitions": [
              { "Name": "Count", "DataType": "S32", "Address": 0 } ] }
            """)));
        using var collector = new SerialComDataCollector(config, null);
        var kit = new CollectorTestKit(collector);

        await collector.CollectInBackground();
        // Waits until a result has readings and at least one error has been raised.
        var result = await kit.WaitFor(r => r.Readings.Count > 0 && kit.Errors.Any());

        // Count is S32 from 65535 and 65534 (0xFFFF 0xFFFE), which gives -2. Level is U8 from 4660
        // (0x1234), which keeps the low byte 0x34, or 52.
        Assert.Equal(new[] { ("Count", -2d), ("Level", 52d) }, result.Readings.Select(r => (r.ReadingDefinitionName, (double)r.Values.Single().Value)).Order());
        // Readings come only from unit a1, and every error comes from unit a2, the unit that gets
        // no answer.
        Assert.All(result.Readings, r => Assert.Equal(Guid.Parse("00000000-0000-0000-0000-0000000000a1"), r.UnitUid));
        Assert.All(kit.Errors, e => Assert.Equal(Guid.Parse("00000000-0000-0000-0000-0000000000a2"), e.UnitUid));
    }
}
