using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Text;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.DataCollector.Commons;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;
using Lorvilio.NightWatch.Models.Events;
using Lorvilio.NightWatch.Models.LibPlc;
using LibPlcTag;

namespace Lorvilio.NightWatch.DataCollector.LibPlc;

/// <summary>
/// Polls Allen-Bradley, Rockwell and Omron PLCs through libplctag: one tag per reading, named by
/// the reading's Name on the route Path, through the gateway IpAddress (":PortNo" when set), read
/// within LibPlcClientConfig.TimeoutInMilliseconds. The tag's bytes are decoded here from the *_AB
/// data type: little-endian for ab_eip, big-endian for modbus_tcp; an *Array_AB type gives all
/// elements the tag holds (BOOL arrays are packed bits), and a STRING is a 4-byte length and 82
/// characters (88 bytes an element).
/// </summary>
public class LibPlcDataCollector : DataCollectorBase
{
    private const int StringSize = 88;

    private readonly ConcurrentDictionary<(Guid DeviceUid, Guid ReadingDefUid), Tag> _tags = new();

    public LibPlcDataCollector(DataCollectorConfig config, int? dataCollectIntervalOverrideInSeconds, INightWatchLogger logger)
        : base(config, logger, dataCollectIntervalOverrideInSeconds)
    {
    }

    protected override NwRetryPolicyBase RetryPolicy => _config.TcpRetryPolicy;

    protected override async Task<List<RawDataItem>> ReadDeviceAsync(Device device, List<(Unit Unit, ReadingDefinition ReadingDef)> readings, CancellationToken ct)
    {
        var cfg = device.LibPlcClientConfig ?? new LibPlcClientConfig();
        var gateway = device.PortNo > 0 ? $"{device.IpAddress}:{device.PortNo}" : device.IpAddress;
        var items = new List<RawDataItem>();
        foreach (var (unit, rd) in readings)
        {
            try
            {
                var tag = _tags.GetOrAdd((device.Uid, rd.Uid), _ => new Tag { Gateway = gateway, Path = rd.Path, Name = rd.Name });
                using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
                if (cfg.TimeoutInMilliseconds > 0) timeout.CancelAfter(cfg.TimeoutInMilliseconds);
                await tag.ReadAsync(timeout.Token);
                items.Add(new RawDataItem { Unit = unit, ReadingDef = rd, Value = Decode(rd.DataType, cfg.Protocol, tag.GetBuffer()) });
            }
            catch (Exception ex) when (ex is not DiscardAllOnErrorException && !ct.IsCancellationRequested)
            {
                ReadingFailed(device, unit, rd, ex);
            }
        }

        return items;
    }

    /// <summary>
    /// The first element for a scalar type, an object[] of all elements for an array type.
    /// </summary>
    private static object Decode(NwDataTypes type, LibPlcProtocols protocol, byte[] buffer)
    {
        if (buffer.Length == 0) throw new NightWatchException("The tag holds no data.");

        object[] values;
        switch (type)
        {
            case NwDataTypes.Bool_AB:
                return buffer[0] != 0;
            case NwDataTypes.BoolArray_AB:
                return Enumerable.Range(0, buffer.Length * 8).Select(i => (object)((buffer[i / 8] >> (i % 8) & 1) == 1)).ToArray();
            case NwDataTypes.String_AB:
            case NwDataTypes.StringArray_AB:
                values = buffer.Chunk(StringSize).Select(DecodeString).ToArray();
                break;
            default:
                var (size, decode) = Element(type);
                values = buffer.Chunk(size).Where(b => b.Length == size)
                    .Select(b => decode(protocol == LibPlcProtocols.modbus_tcp ? b.Reverse().ToArray() : b)).ToArray();
                break;
        }

        var isArray = type is NwDataTypes.SIntArray_AB or NwDataTypes.DIntArray_AB or NwDataTypes.LIntArray_AB or NwDataTypes.RealArray_AB or NwDataTypes.StringArray_AB;
        return isArray ? values : values.FirstOrDefault() ?? throw new NightWatchException($"The tag holds too few bytes for {type}.");
    }

    /// <summary>
    /// Size and little-endian decoder of one element.
    /// </summary>
    private static (int Size, Func<byte[], object> Decode) Element(NwDataTypes type) => type switch
    {
        NwDataTypes.SInt_AB or NwDataTypes.SIntArray_AB => (1, b => (sbyte)b[0]),
        NwDataTypes.DInt_AB or NwDataTypes.DIntArray_AB => (4, b => BinaryPrimitives.ReadInt32LittleEndian(b)),
        NwDataTypes.LInt_AB or NwDataTypes.LIntArray_AB => (8, b => BinaryPrimitives.ReadInt64LittleEndian(b)),
        NwDataTypes.Real_AB or NwDataTypes.RealArray_AB => (4, b => BinaryPrimitives.ReadSingleLittleEndian(b)),
        _ => throw new NightWatchException($"{type} is not a LibPlc data type.")
    };

    private static object DecodeString(byte[] b)
    {
        var length = b.Length < 4 ? 0 : Math.Clamp(BinaryPrimitives.ReadInt32LittleEndian(b), 0, b.Length - 4);
        return Encoding.ASCII.GetString(b, Math.Min(4, b.Length), length);
    }
}
