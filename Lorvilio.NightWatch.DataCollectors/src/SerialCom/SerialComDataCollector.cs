using System.IO.Ports;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.DataCollector.Modbus;
using Lorvilio.NightWatch.DataCollector.Simulation;
using Lorvilio.NightWatch.Models.Configuration;
using NModbus;

namespace Lorvilio.NightWatch.DataCollector.SerialCom;

/// <summary>
/// The Modbus collector over Modbus RTU: per device the serial port Device.ComPort with the
/// settings of Device.SerialPortConfg (unset ones keep the port's defaults, 9600 8N1). Readings,
/// decoding and ModbusRetryPolicy as in <see cref="ModbusDataCollector"/>.
/// </summary>
public class SerialComDataCollector : ModbusDataCollector
{
    public SerialComDataCollector(DataCollectorConfig config, INightWatchLogger logger)
        : base(config, null, logger, null)
    {
    }

    protected override Task<IModbusMaster> ConnectAsync(Device device, CancellationToken ct)
    {
        var settings = device.SerialPortConfg;
        var port = new SerialPort(device.ComPort);
        try
        {
            if (settings?.BaudRate != null) port.BaudRate = settings.BaudRate.Value;
            if (settings?.Parity != null) port.Parity = settings.Parity.Value.ToIoParity();
            if (settings?.DataBits != null) port.DataBits = settings.DataBits.Value;
            if (settings?.StopBits != null) port.StopBits = settings.StopBits.Value.ToIoStopBits();
            port.Open();
            return Task.FromResult(_factory.CreateRtuMaster(port));
        }
        catch
        {
            port.Dispose();
            throw;
        }
    }
}
