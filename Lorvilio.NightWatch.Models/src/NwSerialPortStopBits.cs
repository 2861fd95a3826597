namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// The numbering matches System.IO.Ports.StopBits, including OnePointFive = 3, so a plain cast
    /// between the two keeps the meaning.
    /// </summary>
    public enum NwSerialPortStopBits
    {
        // Summary:
        //     No stop bits are used. This value is not supported by the System.IO.Ports.SerialPort.StopBits
        //     property.
        None = 0,
        //
        // Summary:
        //     One stop bit is used.
        One = 1,
        //
        // Summary:
        //     Two stop bits are used.
        Two = 2,
        //
        // Summary:
        //     1.5 stop bits are used.
        OnePointFive = 3,
    }
}
