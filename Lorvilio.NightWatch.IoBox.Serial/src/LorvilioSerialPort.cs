/*
 * Opens a serial port and then keeps one asynchronous read pending on its stream until the port
 * closes. Each completed read copies its bytes out of a shared 4096-byte buffer, raises the base
 * class's DataReceived event and then issues the next read, so the loop is driven by completion
 * callbacks rather than by a dedicated thread.
 */
using System.IO.Ports;

namespace Lorvilio.NightWatch.IoBox.Serial
{
    public sealed class LorvilioSerialPort : SerialPortBase
    {
        public LorvilioSerialPort(string portName) : base(portName)
        {

        }

        public LorvilioSerialPort(SerialPortConfig config) : base(config)
        {

        }

        public override void Open()
        {
            base.Open();
            // The read loop needs an open stream, so it starts only after base.Open returns; if
            // Open throws, no read is issued.
            ContinuousRead();
        }

        private void ContinuousRead()
        {
            byte[] buffer = new byte[4096];

            void Read()
            {
                if (!IsOpen)
                {
                    return;
                }

                BaseStream.BeginRead(buffer, 0, buffer.Length, ar =>
                {
                    if (!IsOpen)
                    {
                        return;
                    }

                    int bytesRead;
                    try
                    {
                        bytesRead = BaseStream.EndRead(ar);
                    }
                    catch (Exception e) when (e is ObjectDisposedException or IOException or InvalidOperationException or OperationCanceledException)
                    {
                        // The port closed during the read; thrown on this callback it would end the process.
                        return;
                    }
                    // The copy is needed because the next read reuses buffer: a read returning 10
                    // bytes yields its own 10-byte array, which later reads cannot overwrite.
                    byte[] receivedData = new byte[bytesRead];
                    Buffer.BlockCopy(buffer, 0, receivedData, 0, bytesRead);

                    OnDataReceived(receivedData);
                    Read(); // Continue reading
                }, null);
            }

            Read(); // Start continuous reading
        }
    }

}
