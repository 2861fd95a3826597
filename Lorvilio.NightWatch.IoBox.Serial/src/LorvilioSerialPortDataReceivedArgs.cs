/*
 * Carries the bytes of one completed read to DataReceived subscribers.
 */
namespace Lorvilio.NightWatch.IoBox.Serial
{
    public class LorvilioSerialPortDataReceivedArgs : EventArgs
    {
        public byte[] Data { get; set; }
    }
}
