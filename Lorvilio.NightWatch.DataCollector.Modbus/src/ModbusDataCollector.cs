using System.Collections.Concurrent;
using System.Net.Sockets;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.DataCollector.Commons;
using Lorvilio.NightWatch.Models.Configuration;
using NModbus;

namespace Lorvilio.NightWatch.DataCollector.Modbus;

/// <summary>
/// Polls Modbus TCP slaves: one connection per device to IpAddress:PortNo (502 when unset), and
/// per reading the holding registers (function code 3) of slave Unit.UnitId from
/// ReadingDefinition.Address, NumberOfPoints registers per value (by data type). An array slice
/// (ArrayStartIdx..ArrayEndIdx) reads that many values from Address + start * NumberOfPoints, each
/// with its Index. Values are decoded high word first by <see cref="Extensions.ConvertTo"/>.
/// A reading the slave rejects or does not answer is reported and skipped; a broken connection
/// fails the pass, which is retried per ModbusRetryPolicy on a new connection.
/// </summary>
public class ModbusDataCollector : DataCollectorBase
{
    protected const int TimeoutMilliseconds = 1000;

    protected readonly ModbusFactory _factory;
    private readonly ConcurrentDictionary<Guid, IModbusMaster> _masters = new();
    private readonly SemaphoreSlim _connectLock = new(1, 1);

    public ModbusDataCollector(DataCollectorConfig config, int? dataCollectIntervalOverrideInSeconds, INightWatchLogger logger, IModbusLogger modbusLogger)
        : base(config, logger, dataCollectIntervalOverrideInSeconds)
    {
        _factory = new ModbusFactory(modbusLogger);
    }

    protected override NwRetryPolicyBase RetryPolicy => _config.ModbusRetryPolicy;

    protected override async Task<List<RawDataItem>> ReadDeviceAsync(Device device, List<(Unit Unit, ReadingDefinition ReadingDef)> readings, CancellationToken ct)
    {
        var items = new List<RawDataItem>();
        if (readings.Count == 0) return items;

        var master = await GetMasterAsync(device, ct);
        foreach (var (unit, rd) in readings)
        {
            ct.ThrowIfCancellationRequested();
            try
            {
                items.AddRange(await ReadAsync(master, unit, rd));
            }
            catch (IOException)
            {
                // The connection is broken: the pass fails and the retry connects again.
                CloseMaster(device);
                throw;
            }
            catch (Exception ex) when (ex is not DiscardAllOnErrorException)
            {
                ReadingFailed(device, unit, rd, ex);
            }
        }

        return items;
    }

    private static async Task<List<RawDataItem>> ReadAsync(IModbusMaster master, Unit unit, ReadingDefinition rd)
    {
        var points = rd.NumberOfPoints;
        var first = rd.HasSlice ? rd.Slice.Item1.Value : 0;
        var count = rd.ArrayItemCount ?? 1;
        var registers = await master.ReadHoldingRegistersAsync(unit.UnitId, (ushort)(rd.Address + first * points), (ushort)(count * points));

        return Enumerable.Range(0, count).Select(i => new RawDataItem
        {
            Unit = unit,
            ReadingDef = rd,
            Value = registers[(i * points)..((i + 1) * points)].ConvertTo(rd.DataType),
            Index = rd.HasSlice ? first + i : null
        }).ToList();
    }

    private async Task<IModbusMaster> GetMasterAsync(Device device, CancellationToken ct)
    {
        if (_masters.TryGetValue(device.Uid, out var master)) return master;

        await _connectLock.WaitAsync(ct);
        try
        {
            if (!_masters.TryGetValue(device.Uid, out master))
            {
                master = await ConnectAsync(device, ct);
                master.Transport.ReadTimeout = TimeoutMilliseconds;
                master.Transport.WriteTimeout = TimeoutMilliseconds;
                // Retries are the collector's (ModbusRetryPolicy), not the transport's.
                master.Transport.Retries = 0;
                _masters[device.Uid] = master;
            }

            return master;
        }
        finally
        {
            _connectLock.Release();
        }
    }

    /// <summary>
    /// Opens the device's connection and returns a master on it.
    /// </summary>
    protected virtual async Task<IModbusMaster> ConnectAsync(Device device, CancellationToken ct)
    {
        var client = new TcpClient();
        try
        {
            using var timeout = CancellationTokenSource.CreateLinkedTokenSource(ct);
            timeout.CancelAfter(5 * TimeoutMilliseconds);
            await client.ConnectAsync(device.IpAddress, device.PortNo > 0 ? device.PortNo : 502, timeout.Token);
            return _factory.CreateMaster(client);
        }
        catch
        {
            client.Dispose();
            throw;
        }
    }

    private void CloseMaster(Device device)
    {
        if (_masters.TryRemove(device.Uid, out var master)) master.Dispose();
    }

    public override void Dispose()
    {
        base.Dispose();
        foreach (var uid in _masters.Keys.ToList())
        {
            if (_masters.TryRemove(uid, out var master)) master.Dispose();
        }
    }
}
