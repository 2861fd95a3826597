using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Text;
using System.Text.RegularExpressions;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.DataCollector.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.Plc;
using S7.Client;

namespace Lorvilio.NightWatch.DataCollector.Simens;

/// <summary>
/// Polls Siemens S7 PLCs at IpAddress (PortNo, default 102) with the device's rack and slot. Each
/// reading's address is parsed from its name when ParsePlcAddressesFromName is set and the name is
/// an address ("DB1.DBX0.1", "DB1.DBW2", "MW10", "I0.1", "QB3", "T5", "C2"), else it comes from
/// PlcDataType, PlcDataBlock, Address (start byte; timer/counter number) and BitAdr. The client only
/// moves bytes: the value is decoded here from the S7 data type (big-endian), PlcArraySize
/// elements in a row giving an array (for String_S7 it is the number of characters).
/// </summary>
public class PlcDataCollector : DataCollectorBase
{
    private static readonly Regex DbAddress = new(@"^DB(\d+)\.DB([XBWD])(\d+)(?:\.([0-7]))?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    private static readonly Regex AreaAddress = new(@"^([IEQAM])([BWD]?)(\d+)(?:\.([0-7]))?$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    private static readonly Regex TimerCounterAddress = new(@"^([TCZ])(\d+)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

    private readonly ConcurrentDictionary<Guid, S7Client> _clients = new();

    public PlcDataCollector(DataCollectorConfig config, int? dataCollectIntervalOverrideInSeconds, INightWatchLogger logger)
        : base(config, logger, dataCollectIntervalOverrideInSeconds)
    {
    }

    protected override NwRetryPolicyBase RetryPolicy => _config.TcpRetryPolicy;

    private readonly record struct PlcAddress(S7Area Area, int DataBlock, int StartByte, int Bit);

    /// <summary>
    /// The address of a reading, from its name or its PLC fields (see the class summary).
    /// </summary>
    private static PlcAddress GetAddress(PlcClientConfig cfg, ReadingDefinition rd)
    {
        if (cfg?.ParsePlcAddressesFromName != false && TryParseAddress(rd.Name, out var parsed)) return parsed;

        if (rd.PlcDataType == PlcDataTypes.None) throw new NightWatchException($"{rd} has no PLC address: its name is no address and PlcDataType is not set.");

        var area = (S7Area)(int)rd.PlcDataType;
        var start = area is S7Area.Timer or S7Area.Counter ? rd.Address * 2 : rd.Address;
        return new PlcAddress(area, rd.PlcDataBlock, start, rd.BitAdr);
    }

    private static bool TryParseAddress(string name, out PlcAddress address)
    {
        address = default;
        var text = name?.Trim() ?? string.Empty;

        var m = DbAddress.Match(text);
        if (m.Success)
        {
            address = new PlcAddress(S7Area.DataBlock, int.Parse(m.Groups[1].Value), int.Parse(m.Groups[3].Value), m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0);
            return true;
        }

        m = AreaAddress.Match(text);
        if (m.Success)
        {
            var area = char.ToUpperInvariant(m.Groups[1].Value[0]) switch { 'I' or 'E' => S7Area.Input, 'Q' or 'A' => S7Area.Output, _ => S7Area.Memory };
            address = new PlcAddress(area, 0, int.Parse(m.Groups[3].Value), m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : 0);
            return true;
        }

        m = TimerCounterAddress.Match(text);
        if (m.Success)
        {
            var area = char.ToUpperInvariant(m.Groups[1].Value[0]) == 'T' ? S7Area.Timer : S7Area.Counter;
            address = new PlcAddress(area, 0, int.Parse(m.Groups[2].Value) * 2, 0);
            return true;
        }

        return false;
    }

    protected override Task<List<RawDataItem>> ReadDeviceAsync(Device device, List<(Unit Unit, ReadingDefinition ReadingDef)> readings, CancellationToken ct)
    {
        var items = new List<RawDataItem>();
        if (readings.Count == 0) return Task.FromResult(items);

        var cfg = device.PlcClientConfig ?? new PlcClientConfig();
        var client = _clients.GetOrAdd(device.Uid, _ => new S7Client(device.IpAddress, device.PortNo > 0 ? device.PortNo : 102, cfg.Rack, cfg.Slot));
        if (!client.IsConnected)
        {
            client.Open();
            _log.Information($"Connected to PLC. Device={device}, CpuType={cfg.CpuType}");
        }

        foreach (var (unit, rd) in readings)
        {
            ct.ThrowIfCancellationRequested();
            try
            {
                items.Add(new RawDataItem { Unit = unit, ReadingDef = rd, Value = Read(client, GetAddress(cfg, rd), rd) });
            }
            catch (Exception ex) when (ex is not DiscardAllOnErrorException)
            {
                ReadingFailed(device, unit, rd, ex);
            }
        }

        return Task.FromResult(items);
    }

    /// <summary>
    /// One value, or an object[] of PlcArraySize values.
    /// </summary>
    private static object Read(S7Client client, PlcAddress a, ReadingDefinition rd)
    {
        var count = Math.Max(1, rd.PlcArraySize);
        object[] values;
        switch (rd.DataType)
        {
            case NwDataTypes.Bit_S7:
                var bits = client.ReadBytes(a.Area, a.DataBlock, a.StartByte, (a.Bit + count + 7) / 8);
                values = Enumerable.Range(a.Bit, count).Select(b => (object)((bits[b / 8] >> (b % 8) & 1) == 1)).ToArray();
                break;
            case NwDataTypes.String_S7:
                return Encoding.Latin1.GetString(client.ReadBytes(a.Area, a.DataBlock, a.StartByte, count)).TrimEnd('\0');
            case NwDataTypes.S7String_S7:
            case NwDataTypes.S7WString_S7:
                var wide = rd.DataType == NwDataTypes.S7WString_S7;
                var header = client.ReadBytes(a.Area, a.DataBlock, a.StartByte, wide ? 4 : 2);
                var size = wide ? 4 + 2 * BinaryPrimitives.ReadUInt16BigEndian(header) : 2 + header[0];
                values = Decode(client.ReadBytes(a.Area, a.DataBlock, a.StartByte, size * count), size, bytes => DecodeString(bytes, wide));
                break;
            default:
                var elementSize = ElementSize(rd.DataType, a.Area);
                values = Decode(client.ReadBytes(a.Area, a.DataBlock, a.StartByte, elementSize * count), elementSize, bytes => DecodeValue(rd.DataType, a.Area, bytes));
                break;
        }

        return rd.IsPlcArray ? values : values[0];
    }

    private static object[] Decode(byte[] bytes, int size, Func<byte[], object> decode) =>
        bytes.Chunk(size).Select(decode).ToArray();

    private static int ElementSize(NwDataTypes type, S7Area area) => type switch
    {
        NwDataTypes.Byte_S7 => 1,
        NwDataTypes.Word_S7 or NwDataTypes.Int_S7 or NwDataTypes.Counter_S7 => 2,
        NwDataTypes.Timer_S7 => area == S7Area.Timer ? 2 : 4,
        NwDataTypes.DWord_S7 or NwDataTypes.DInt_S7 or NwDataTypes.Real_S7 => 4,
        NwDataTypes.LReal_S7 or NwDataTypes.DateTime_S7 => 8,
        NwDataTypes.DateTimeLong_S7 => 12,
        _ => throw new NightWatchException($"{type} is not an S7 data type.")
    };

    /// <summary>
    /// Big-endian, as the models type them (Word_S7 and DWord_S7 are signed there). Timer_S7 is
    /// milliseconds: an S5TIME in the timer area, an IEC TIME elsewhere; Counter_S7 in the counter
    /// area is its BCD count.
    /// </summary>
    private static object DecodeValue(NwDataTypes type, S7Area area, byte[] b) => type switch
    {
        NwDataTypes.Byte_S7 => b[0],
        NwDataTypes.Word_S7 or NwDataTypes.Int_S7 => BinaryPrimitives.ReadInt16BigEndian(b),
        NwDataTypes.DWord_S7 or NwDataTypes.DInt_S7 => BinaryPrimitives.ReadInt32BigEndian(b),
        NwDataTypes.Real_S7 => BinaryPrimitives.ReadSingleBigEndian(b),
        NwDataTypes.LReal_S7 => BinaryPrimitives.ReadDoubleBigEndian(b),
        NwDataTypes.Timer_S7 when area == S7Area.Timer => (uint)(Bcd3(b) * new[] { 10, 100, 1000, 10000 }[b[0] >> 4 & 3]),
        NwDataTypes.Timer_S7 => BinaryPrimitives.ReadUInt32BigEndian(b),
        NwDataTypes.Counter_S7 when area == S7Area.Counter => (ushort)Bcd3(b),
        NwDataTypes.Counter_S7 => BinaryPrimitives.ReadUInt16BigEndian(b),
        NwDataTypes.DateTime_S7 => DecodeDateAndTime(b),
        NwDataTypes.DateTimeLong_S7 => new DateTime(BinaryPrimitives.ReadUInt16BigEndian(b), b[2], b[3], b[5], b[6], b[7]).AddTicks(BinaryPrimitives.ReadUInt32BigEndian(b.AsSpan(8)) / 100),
        _ => throw new NightWatchException($"{type} is not an S7 data type.")
    };

    private static int Bcd(byte b) => (b >> 4) * 10 + (b & 0x0F);

    /// <summary>
    /// The three BCD digits of a timer or counter word.
    /// </summary>
    private static int Bcd3(byte[] b) => (b[0] & 0x0F) * 100 + Bcd(b[1]);

    /// <summary>
    /// DATE_AND_TIME: BCD year (90..99 = 19xx), month, day, hour, minute, second, then milliseconds in
    /// three digits and the weekday.
    /// </summary>
    private static DateTime DecodeDateAndTime(byte[] b)
    {
        var year = Bcd(b[0]);
        return new DateTime(year < 90 ? 2000 + year : 1900 + year, Bcd(b[1]), Bcd(b[2]), Bcd(b[3]), Bcd(b[4]), Bcd(b[5]))
            .AddMilliseconds(Bcd(b[6]) * 10 + (b[7] >> 4));
    }

    /// <summary>
    /// STRING: max and actual length bytes, then Latin-1 characters; WSTRING: the same as two
    /// 16-bit words, then UTF-16 characters.
    /// </summary>
    private static string DecodeString(byte[] b, bool wide)
    {
        if (!wide) return Encoding.Latin1.GetString(b, 2, Math.Min(b[1], b.Length - 2));

        var length = Math.Min(BinaryPrimitives.ReadUInt16BigEndian(b.AsSpan(2)), (b.Length - 4) / 2);
        return Encoding.BigEndianUnicode.GetString(b, 4, length * 2);
    }

    public override void Dispose()
    {
        base.Dispose();
        foreach (var client in _clients.Values) client.Dispose();
        _clients.Clear();
    }
}
