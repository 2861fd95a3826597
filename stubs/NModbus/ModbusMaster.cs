// Stand-in replacement for the unserved NModbus package: a small Modbus master in the shape NModbus users
// know (ModbusFactory, IModbusMaster, SlaveException), reading coils, discrete inputs, holding and input
// registers (function codes 1-4) over Modbus TCP or RTU.
using System.IO.Ports;
using System.Net.Sockets;

namespace NModbus
{
    public class ModbusFactory
    {
        private readonly IModbusLogger _logger;

        /// <summary>
        /// The NModbus ModbusFactory constructor also takes custom function services and a flag for
        /// including the built-in ones. This stub takes only the logger and knows only function
        /// codes 1 to 4.
        /// </summary>
        public ModbusFactory(IModbusLogger logger = null)
        {
            _logger = logger;
        }

        /// <summary>Modbus TCP master over a connected TcpClient; disposing the master closes the client.</summary>
        public IModbusMaster CreateMaster(TcpClient client) =>
            new ModbusMaster(new ModbusTcpTransport(new StreamResource(client.GetStream(), client), _logger));

        /// <summary>Modbus RTU master over an open serial port.</summary>
        public IModbusMaster CreateRtuMaster(SerialPort port) => CreateRtuMaster(new SerialPortAdapter(port));

        /// <summary>Modbus RTU master over any stream resource (SerialPortAdapter, StreamResource).</summary>
        public IModbusMaster CreateRtuMaster(IStreamResource streamResource) =>
            new ModbusMaster(new ModbusRtuTransport(streamResource, _logger));
    }

    /// <summary>
    /// Only the four read functions exist here. The NModbus IModbusMaster also declares write
    /// functions, such as WriteSingleRegister and WriteMultipleCoils, which this interface leaves
    /// out.
    /// </summary>
    public interface IModbusMaster : IDisposable
    {
        ModbusTransport Transport { get; }

        bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints);

        Task<bool[]> ReadCoilsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        Task<bool[]> ReadInputsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
        Task<ushort[]> ReadInputRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints);
    }

    /// <summary>The slave answered with a Modbus exception response (function code | 0x80).</summary>
    public class SlaveException : Exception
    {
        public SlaveException(byte slaveAddress, byte functionCode, byte slaveExceptionCode)
            : base($"Modbus slave {slaveAddress} returned exception code {slaveExceptionCode} for function code {functionCode}.")
        {
            SlaveAddress = slaveAddress;
            FunctionCode = functionCode;
            SlaveExceptionCode = slaveExceptionCode;
        }

        public byte SlaveAddress { get; }
        public byte FunctionCode { get; }

        /// <summary>1 illegal function, 2 illegal data address, 3 illegal data value, 4 slave device failure, 6 busy, ...</summary>
        public byte SlaveExceptionCode { get; }
    }

    public class ModbusMaster : IModbusMaster
    {
        public ModbusMaster(ModbusTransport transport)
        {
            Transport = transport;
        }

        public ModbusTransport Transport { get; }

        public bool[] ReadCoils(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            ReadBits(1, slaveAddress, startAddress, numberOfPoints);

        public bool[] ReadInputs(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            ReadBits(2, slaveAddress, startAddress, numberOfPoints);

        public ushort[] ReadHoldingRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            ReadRegisters(3, slaveAddress, startAddress, numberOfPoints);

        public ushort[] ReadInputRegisters(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            ReadRegisters(4, slaveAddress, startAddress, numberOfPoints);

        public Task<bool[]> ReadCoilsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            Task.Run(() => ReadCoils(slaveAddress, startAddress, numberOfPoints));

        public Task<bool[]> ReadInputsAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            Task.Run(() => ReadInputs(slaveAddress, startAddress, numberOfPoints));

        public Task<ushort[]> ReadHoldingRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            Task.Run(() => ReadHoldingRegisters(slaveAddress, startAddress, numberOfPoints));

        public Task<ushort[]> ReadInputRegistersAsync(byte slaveAddress, ushort startAddress, ushort numberOfPoints) =>
            Task.Run(() => ReadInputRegisters(slaveAddress, startAddress, numberOfPoints));

        private bool[] ReadBits(byte function, byte slave, ushort start, ushort count)
        {
            var data = Read(function, slave, start, count, 2000, (count + 7) / 8);
            var result = new bool[count];
            for (var i = 0; i < count; i++)
            {
                result[i] = (data[i / 8] & (1 << (i % 8))) != 0;
            }

            return result;
        }

        private ushort[] ReadRegisters(byte function, byte slave, ushort start, ushort count)
        {
            var data = Read(function, slave, start, count, 125, count * 2);
            var result = new ushort[count];
            for (var i = 0; i < count; i++)
            {
                result[i] = (ushort)((data[2 * i] << 8) | data[2 * i + 1]);
            }

            return result;
        }

        // Sends the read request and returns the response's data bytes (after the byte count).
        private byte[] Read(byte function, byte slave, ushort start, ushort count, int maxCount, int expectedBytes)
        {
            if (count < 1 || count > maxCount)
            {
                throw new ArgumentOutOfRangeException(nameof(count), $"Number of points must be 1..{maxCount}.");
            }

            var pdu = new byte[] { function, (byte)(start >> 8), (byte)start, (byte)(count >> 8), (byte)count };
            var response = Transport.SendRequest(slave, pdu);
            if (response.Length < 2 || response[1] != expectedBytes || response.Length != 2 + expectedBytes)
            {
                throw new IOException($"Unexpected response length for function code {function}.");
            }

            return response[2..];
        }

        public void Dispose() => Transport.Dispose();
    }
}
