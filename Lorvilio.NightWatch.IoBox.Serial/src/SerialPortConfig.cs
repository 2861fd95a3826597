/*
 * Holds the settings for one serial port; a null BaudRate, Parity, DataBits or StopBits, or an
 * empty NewLine, leaves the port's default in place.
 */
using System.IO.Ports;

namespace Lorvilio.NightWatch.IoBox.Serial
{
    public class SerialPortConfig
    {
        public string PortName { get; set; } = null!;

        public string NewLine { get; set; } = null!;

        public int? BaudRate { get; set; }

        public Parity? Parity { get; set; }

        public int? DataBits { get; set; }

        public StopBits? StopBits { get; set; }

        public override string ToString()
        {
            // CR and LF are escaped, so a NewLine of "\r\n" prints as visible backslash text.
            return $"{GetType().Name} => PortName: {PortName} | Baud Rate: {BaudRate}, Parity:{Parity} (Data Bits: {DataBits} Stop Bits: {StopBits}) New Line: '{NewLine?.Replace("\n", "\\n").Replace("\r", "\\r")}'";
        }
    }
}
