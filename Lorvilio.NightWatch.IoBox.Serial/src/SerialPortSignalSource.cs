/*
 * Manages a set of named serial ports as one signal source: ports are registered from a config,
 * opened together when receiving starts and closed together when it stops. Incoming bytes from
 * each port are decoded as UTF-8 and appended to a per-port text cache, which is cut on that
 * port's NewLine so that split-out lines go to ExecuteParsers. Writes go to a port looked up by
 * name, and command lists are sent in Order with a pause after each one.
 */
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Commons.Logging;
using Lorvilio.NightWatch.IoBox.Commons;
using Lorvilio.NightWatch.IoBox.Dcas.Commands;

namespace Lorvilio.NightWatch.IoBox.Serial
{
    public sealed class SerialPortSignalSource : SignalSource
    {
        private INightWatchLogger _logger;
        private readonly Dictionary<string, SerialPortBase> _ports = new Dictionary<string, SerialPortBase>();
        /// <summary>
        /// Both dictionaries are keyed by port name; _cachedData holds, for each port, the text
        /// received after the last split-out line.
        /// </summary>
        private readonly Dictionary<string, string> _cachedData = new Dictionary<string, string>();

        public SerialPortSignalSource(string name, INightWatchLogger? logger = null) : base(name)
        {
            _logger = (logger ?? NullNightWatchLogger.Instance).ForContext<SerialPortSignalSource>();
        }

        /// <summary>
        /// T must have a public constructor that takes a SerialPortConfig, because
        /// Activator.CreateInstance passes config as its only argument. A duplicate name throws
        /// ArgumentException before any port is created, and any later failure disposes the partly
        /// registered port before rethrowing.
        /// </summary>
        public void RegisterPort<T>(SerialPortConfig config) where T : SerialPortBase
        {
            T? port = null;
            try
            {
                if (_ports.ContainsKey(config.PortName))
                {
                    throw new ArgumentException("Serial port with PortName = '" + config.PortName + "' already registered!");
                }
                // An exception thrown inside T's constructor reaches the caller wrapped in a
                // TargetInvocationException.
                port = (T)Activator.CreateInstance(typeof(T), config)!;
                _ports.Add(port.PortName, port);
                port.DataReceived += SerialPortDataReceived;
            }
            catch (Exception)
            {
                port?.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Closes, detaches, disposes and removes the named port; an unknown name returns false and
        /// changes nothing.
        /// </summary>
        public bool UnregisterPort(string portName)
        {
            SerialPortBase? port = _ports.GetValueOrDefault(portName);
            if (port != null)
            {
                if (port.IsOpen)
                {
                    port.Close();
                }
                port.DataReceived -= SerialPortDataReceived;
                port.Dispose();
                _ports.Remove(portName);
                return true;
            }
            return false;
        }

        public override void StartReceiving()
        {
            if (IsReceiving)
            {
                return;
            }
            // IsReceiving becomes true when at least one port ends up open, so a later call
            // returns early without retrying ports that stayed closed; TryToOpenClosedPorts can be
            // called directly for that.
            IsReceiving = TryToOpenClosedPorts();
        }

        /// <summary>
        /// Throws LorvilioException when no port is registered and returns true at once if every
        /// port is already open. Otherwise it tries each closed port, logs and swallows each
        /// failure, and returns true if any port is open afterwards; for example, with three ports
        /// where one fails, it logs one error and returns true.
        /// </summary>
        public bool TryToOpenClosedPorts()
        {
            Checks.ExecuteIf(
                () => _ports.Count == 0,
                () => { throw new LorvilioException("Can not start receiving data. No serial ports are registered!"); });
            
            bool areAllPortsOpened = _ports.Values.All(p => p.IsOpen);
            if (areAllPortsOpened)
            {
                return true;
            }

            // Each Open failure is caught for its own port, so one bad port does not keep the rest
            // closed.
            _ports.Values.ToList().ForEach(p =>
            {
                if (!p.IsOpen)
                {
                    _logger.Information("Trying to open serial port '" + p.PortName + "'");
                    try
                    {
                        p.Open();
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "Can not open serial port '" + p.PortName + "'");
                    }
                }
            });
            return _ports.Values.Any(p => p.IsOpen);
        }

        public override void StopReceiving()
        {
            // The early return means that ports opened through TryToOpenClosedPorts without
            // StartReceiving are not closed here.
            if (IsReceiving == false)
            {
                return;
            }
            _ports.Values.ToList().ForEach(p =>
            {
                if (p.IsOpen)
                {
                    p.Close();
                }
            });
            IsReceiving = false;
        }

        /// <summary>
        /// Runs on the port's read-completion callback, not on the thread that opened the port.
        /// </summary>
        private void SerialPortDataReceived(object? sender, LorvilioSerialPortDataReceivedArgs e)
        {
            if(sender is not SerialPortBase port)
            {
                return;
            }

            string cachedData = _cachedData.ContainsKey(port.PortName) ? _cachedData[port.PortName] : string.Empty;
            // Each chunk is decoded on its own before it is appended to the cached text.
            string dataToParse = System.Text.Encoding.UTF8.GetString(e.Data);
            cachedData += dataToParse;
            
            // For example, a cache of "ab" plus a chunk "c" gives "abc"; if the split returns no
            // lines, "abc" is stored whole and waits for the next chunk.
            var (dataSplits, remainderData) = cachedData.SplitLinesWithRemainder(port.NewLine);
            if (dataSplits != null && dataSplits.Length != 0)
            {
                // The cache is replaced before any parser runs, so the remainder is already saved
                // if a parser throws and the remaining lines of this chunk are skipped.
                _cachedData[port.PortName] = remainderData;
                foreach (string dataSplit in dataSplits)
                {
                    try
                    {
                        ExecuteParsers(port.PortName, dataSplit);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
            }
            else
            {
                _cachedData[port.PortName] = cachedData;
            }
        }

        /// <summary>
        /// Throws LorvilioException for an unknown port and otherwise returns true.
        /// </summary>
        public bool Write(string portName, string data)
        {
            SerialPortBase? port = _ports.GetValueOrDefault(portName);
            
            Checks.ExecuteIf(
                () => port == null,
                () => { throw new LorvilioException("Serial port '" + portName + "' not registered."); });

            port!.Write(data);
            return true;
        }

        /// <summary>
        /// Returns false for a null or empty list before the port is looked up. Otherwise it throws
        /// LorvilioException for an unknown port or a pause under 10 ms, writes each command's
        /// Value and sleeps after every write, including the last, so three commands at the default
        /// pause block for at least 300 ms.
        /// </summary>
        public bool WriteCommands(string portName, List<IoCardCommand> commands, int postCommandSleepInMilliseconds = 100)
        {
            if(commands == null || commands.Count == 0)
            {
                return false;
            }
            SerialPortBase? port = _ports.GetValueOrDefault(portName);

            Checks.ExecuteIf(
                () => port == null,
                () => { throw new LorvilioException($"Serial port '{portName}' not registered."); });

            Checks.ExecuteIf(
                () => postCommandSleepInMilliseconds < 10,
                () => { throw new LorvilioException($"Post command sleep in milliseconds can not be lower than 10 ms!"); });

            bool multipleCommands = commands?.Count > 0;
            // OrderBy is stable, so commands with equal Order are sent in their list order.
            foreach (IoCardCommand command in commands!.OrderBy(x => x.Order))
            {
                port!.Write(command.Value);
                if (multipleCommands)
                {
                    Thread.Sleep(postCommandSleepInMilliseconds);
                }
            }
            return true;
        }

        public bool WriteCommand(string portName, IoCardCommand command)
        {
            List<IoCardCommand> onlyCommnad = new List<IoCardCommand>() { command };
            // The default 100 ms pause applies, so a single command still blocks for about 100 ms
            // after it is written.
            return WriteCommands(portName, onlyCommnad);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // StopReceiving closes the open ports only when receiving is active; the ports stay
            // registered.
            if (disposing)
            {
                StopReceiving();
            }
        }
    }
}
