namespace Lorvilio.NightWatch.Models;

/// <summary>
/// NightWatch Serial Port Config Info
/// </summary>
public class NwSerialPortConfig
{
	/// <summary>
	/// Newline Character(s)
	/// </summary>
	public string? NewLine { get; set; }

	/// <summary>
	/// Baud Rate
	/// </summary>
	public int? BaudRate { get; set; }

	/// <summary>
	/// Parity
	/// </summary>
	public NwSerialPortParity? Parity { get; set; }

	/// <summary>
	/// Data Bits
	/// </summary>
	public int? DataBits { get; set; }

	/// <summary>
	/// Stop Bits
	/// </summary>
	public NwSerialPortStopBits? StopBits { get; set; }

	/// <summary>
	/// Formatted string
	/// </summary>
	/// <returns>The serial port settings as text</returns>
	public override string ToString()
	{
		// Carriage returns and line feeds are written as visible escapes, so "\r\n" prints as
		// \r\n. A null NewLine prints as ''. Unset nullable settings print as empty text.
		return string.Format($"{GetType().Name} => Baud Rate: {BaudRate}, Parity:{Parity} (Data Bits: {DataBits} Stop Bits: {StopBits}) New Line: '{NewLine?.Replace("\n", "\\n").Replace("\r", "\\r")}'");
	}
}
