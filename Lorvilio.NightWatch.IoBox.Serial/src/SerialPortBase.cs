/*
 * Extends SerialPort so that derived ports can replace Open and report received data as raw byte
 * arrays through their own DataReceived event, which hides SerialPort's event of that name. The
 * config constructor copies the optional settings onto the port and leaves SerialPort's defaults
 * wherever a setting is null.
 */
using System.IO.Ports;
using Lorvilio.NightWatch.IoBox.Commons;

namespace Lorvilio.NightWatch.IoBox.Serial
{
    public abstract class SerialPortBase : SerialPort
    {
        public delegate void LorvilioSerialPortDataReceivedEventHandler(object? sender, LorvilioSerialPortDataReceivedArgs e);

        public new event EventHandler<LorvilioSerialPortDataReceivedArgs>? DataReceived;

        public SerialPortConfig Config { get; private set; } = null!;

        protected SerialPortBase(string portName) : base(portName)
        {
        }

        /// <summary>
        /// A null config is rejected, and the error is thrown as a TypeInitializationException that
        /// wraps a LorvilioException.
        /// </summary>
        protected SerialPortBase(SerialPortConfig config) : base(config?.PortName)
        {
            Checks.ExecuteIf(
                () => config == null,
                () =>
                {
                    LorvilioException lorvilioException = new LorvilioException($"{typeof(SerialPortConfig)} paremeter is null!");
                    throw new TypeInitializationException(typeof(LorvilioSerialPort).FullName, lorvilioException);
                });

            Config = config!;
            // Each null setting keeps the value the port already has; for example, a config whose
            // BaudRate is null leaves the port at SerialPort's default of 9600.
            BaudRate = config?.BaudRate ?? BaudRate;
            Parity = config?.Parity ?? Parity;
            DataBits = config?.DataBits ?? DataBits;
            StopBits = config?.StopBits ?? StopBits;
            // A null or empty NewLine keeps the port's current line terminator.
            NewLine = (config == null || string.IsNullOrEmpty(config.NewLine)) ? NewLine : config.NewLine;
        }

        /// <summary>
        /// Because Open is declared new, a call made through a SerialPort-typed reference runs
        /// SerialPort.Open and skips any override, including the read loop.
        /// </summary>
        public virtual new void Open()
        {
            base.Open();
        }

        protected void OnDataReceived(byte[] data)
        {
            DataReceived?.Invoke(this, new LorvilioSerialPortDataReceivedArgs() { Data = data });
        }
    }
}
