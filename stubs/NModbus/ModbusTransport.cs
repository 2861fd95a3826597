// Stand-in replacement for the unserved NModbus package: the Modbus TCP (MBAP header, transaction id check)
// and RTU (slave address + CRC16) framings, with read timeouts and retries, over an IStreamResource.
using System.IO.Ports;

namespace NModbus
{
    /// <summary>Byte channel under a transport. Timeouts are in milliseconds, -1 waits forever.</summary>
    public interface IStreamResource : IDisposable
    {
        /// <summary>
        /// The NModbus IStreamResource also has an InfiniteTimeout property, which this interface
        /// leaves out.
        /// </summary>
        int ReadTimeout { get; set; }
        int WriteTimeout { get; set; }
        void DiscardInBuffer();
        int Read(byte[] buffer, int offset, int count);
        void Write(byte[] buffer, int offset, int count);
    }

    public abstract class ModbusTransport : IDisposable
    {
        private readonly object _sync = new object();

        protected ModbusTransport(IStreamResource streamResource, IModbusLogger logger)
        {
            StreamResource = streamResource;
            Logger = logger;
        }

        public IStreamResource StreamResource { get; }
        protected IModbusLogger Logger { get; }

        public int ReadTimeout { get => StreamResource.ReadTimeout; set => StreamResource.ReadTimeout = value; }
        public int WriteTimeout { get => StreamResource.WriteTimeout; set => StreamResource.WriteTimeout = value; }

        /// <summary>Further attempts after a timeout or a broken frame; a SlaveException is not retried.</summary>
        public int Retries { get; set; } = 3;
        public int WaitToRetryMilliseconds { get; set; } = 250;

        /// <summary>Sends one request PDU to the slave and returns the response PDU (function code first).</summary>
        public byte[] SendRequest(byte slaveAddress, byte[] pdu)
        {
            lock (_sync)
            {
                for (var attempt = 0; ; attempt++)
                {
                    try
                    {
                        // Bytes left over from an earlier failed exchange must not be read as this answer.
                        StreamResource.DiscardInBuffer();
                        var response = Exchange(slaveAddress, pdu);
                        // Every exception response is thrown at once and never retried. NModbus
                        // instead waits and retries when the exception code is acknowledge (5) or
                        // slave device busy (6).
                        if (response[0] == (pdu[0] | 0x80))
                        {
                            throw new SlaveException(slaveAddress, pdu[0], response.Length > 1 ? response[1] : (byte)0);
                        }

                        if (response[0] != pdu[0])
                        {
                            throw new IOException($"Response function code {response[0]} does not match request function code {pdu[0]}.");
                        }

                        return response;
                    }
                    catch (Exception ex) when ((ex is IOException || ex is TimeoutException) && attempt < Retries)
                    {
                        Log(LoggingLevel.Warning, $"Modbus request to slave {slaveAddress} failed ({ex.Message}), retry {attempt + 1} of {Retries}.");
                        Thread.Sleep(WaitToRetryMilliseconds);
                    }
                }
            }
        }

        protected abstract byte[] Exchange(byte slaveAddress, byte[] pdu);

        protected void ReadExactly(byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                var read = StreamResource.Read(buffer, offset, count);
                if (read <= 0)
                {
                    throw new IOException("The connection was closed.");
                }

                offset += read;
                count -= read;
            }
        }

        protected void Log(LoggingLevel level, string message)
        {
            if (Logger?.ShouldLog(level) == true)
            {
                Logger.Log(level, message);
            }
        }

        public void Dispose() => StreamResource.Dispose();
    }

    public class ModbusTcpTransport : ModbusTransport
    {
        private ushort _transactionId;

        public ModbusTcpTransport(IStreamResource streamResource, IModbusLogger logger = null) : base(streamResource, logger)
        {
        }

        protected override byte[] Exchange(byte slaveAddress, byte[] pdu)
        {
            var id = ++_transactionId;
            var frame = new byte[7 + pdu.Length];
            frame[0] = (byte)(id >> 8);
            frame[1] = (byte)id;
            frame[4] = (byte)((pdu.Length + 1) >> 8);
            frame[5] = (byte)(pdu.Length + 1);
            frame[6] = slaveAddress;
            pdu.CopyTo(frame, 7);
            Log(LoggingLevel.Trace, "TX: " + Convert.ToHexString(frame));
            StreamResource.Write(frame, 0, frame.Length);

            while (true)
            {
                var header = new byte[7];
                ReadExactly(header, 0, 7);
                var length = (header[4] << 8) | header[5];
                if (header[2] != 0 || header[3] != 0 || length < 2 || length > 254)
                {
                    throw new IOException("Invalid MBAP header " + Convert.ToHexString(header) + ".");
                }

                var body = new byte[length - 1];
                ReadExactly(body, 0, body.Length);
                Log(LoggingLevel.Trace, "RX: " + Convert.ToHexString(header) + Convert.ToHexString(body));
                var responseId = (ushort)((header[0] << 8) | header[1]);
                if (responseId == id)
                {
                    return body;
                }

                // A late answer to an earlier request that timed out: skip it and wait for ours.
                Log(LoggingLevel.Warning, $"Skipped Modbus response with transaction id {responseId}, expected {id}.");
            }
        }
    }

    public class ModbusRtuTransport : ModbusTransport
    {
        public ModbusRtuTransport(IStreamResource streamResource, IModbusLogger logger = null) : base(streamResource, logger)
        {
        }

        protected override byte[] Exchange(byte slaveAddress, byte[] pdu)
        {
            var frame = new byte[pdu.Length + 3];
            frame[0] = slaveAddress;
            pdu.CopyTo(frame, 1);
            var crc = Crc16(frame, frame.Length - 2);
            frame[^2] = (byte)crc;
            frame[^1] = (byte)(crc >> 8);
            Log(LoggingLevel.Trace, "TX: " + Convert.ToHexString(frame));
            StreamResource.Write(frame, 0, frame.Length);

            // Slave, function and a third byte: the exception code, or the byte count of a read response
            // (function codes 1-4 are the only ones sent).
            var head = new byte[3];
            ReadExactly(head, 0, 3);
            var rest = (head[1] & 0x80) != 0 ? 2 : head[2] + 2;
            var response = new byte[3 + rest];
            head.CopyTo(response, 0);
            ReadExactly(response, 3, rest);
            Log(LoggingLevel.Trace, "RX: " + Convert.ToHexString(response));

            if (Crc16(response, response.Length - 2) != (response[^2] | (response[^1] << 8)))
            {
                throw new IOException("CRC check of the RTU response failed.");
            }

            if (response[0] != slaveAddress)
            {
                throw new IOException($"Response came from slave {response[0]}, expected {slaveAddress}.");
            }

            return response[1..^2];
        }

        public static ushort Crc16(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (var i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (var bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }

            return crc;
        }
    }

    /// <summary>
    /// Any Stream (a TcpClient's NetworkStream, a pseudo-terminal opened as a FileStream) as a stream resource.
    /// A read that times out stays pending and its bytes go to the next read, so nothing is lost.
    /// </summary>
    public class StreamResource : IStreamResource
    {
        private readonly Stream _stream;
        private readonly IDisposable _owner;
        private readonly byte[] _buffer = new byte[512];
        private int _offset;
        private int _count;
        private Task<int> _pending;
        private int _writeTimeout = 1000;

        public StreamResource(Stream stream, IDisposable owner = null)
        {
            _stream = stream;
            _owner = owner;
            WriteTimeout = _writeTimeout;
        }

        public int ReadTimeout { get; set; } = 1000;

        public int WriteTimeout
        {
            get => _writeTimeout;
            set
            {
                _writeTimeout = value;
                if (_stream.CanTimeout)
                {
                    _stream.WriteTimeout = value;
                }
            }
        }

        public void DiscardInBuffer()
        {
            _count = 0;
            if (_pending?.IsCompleted == true)
            {
                _pending = null;
            }
        }

        public int Read(byte[] buffer, int offset, int count)
        {
            if (_count == 0)
            {
                _pending ??= _stream.ReadAsync(_buffer, 0, _buffer.Length);
                try
                {
                    if (!_pending.Wait(ReadTimeout))
                    {
                        throw new TimeoutException($"No Modbus response within {ReadTimeout} ms.");
                    }
                }
                catch (AggregateException ex)
                {
                    _pending = null;
                    throw new IOException(ex.InnerException?.Message, ex.InnerException);
                }

                _count = _pending.Result;
                _offset = 0;
                _pending = null;
            }

            var n = Math.Min(count, _count);
            Array.Copy(_buffer, _offset, buffer, offset, n);
            _offset += n;
            _count -= n;
            return n;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _stream.Write(buffer, offset, count);
            _stream.Flush();
        }

        public void Dispose()
        {
            _stream.Dispose();
            _owner?.Dispose();
        }
    }

    /// <summary>An open System.IO.Ports.SerialPort as a stream resource; its own timeouts apply.</summary>
    public class SerialPortAdapter : IStreamResource
    {
        private readonly SerialPort _port;

        public SerialPortAdapter(SerialPort port)
        {
            _port = port;
        }

        public int ReadTimeout { get => _port.ReadTimeout; set => _port.ReadTimeout = value; }
        public int WriteTimeout { get => _port.WriteTimeout; set => _port.WriteTimeout = value; }
        public void DiscardInBuffer() => _port.DiscardInBuffer();
        public int Read(byte[] buffer, int offset, int count) => _port.Read(buffer, offset, count);
        public void Write(byte[] buffer, int offset, int count) => _port.Write(buffer, offset, count);
        public void Dispose() => _port.Dispose();
    }
}
