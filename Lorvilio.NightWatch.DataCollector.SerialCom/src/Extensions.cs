/*
 * Maps the model's serial-port parity and stop-bit enums onto their System.IO.Ports counterparts,
 * one case per member.
 */
using System.IO.Ports;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.NightWatch.DataCollector.Simulation;

public static class Extensions
{
	/// <summary>
	/// Any value outside the named members, such as a cast integer, falls back to Parity.None.
	/// </summary>
	public static Parity ToIoParity(this NwSerialPortParity p) => p switch
	{
		NwSerialPortParity.None => Parity.None,
		NwSerialPortParity.Odd => Parity.Odd,
		NwSerialPortParity.Even => Parity.Even,
		NwSerialPortParity.Mark => Parity.Mark,
		NwSerialPortParity.Space => Parity.Space,
		_ => Parity.None
	};

	/// <summary>
	/// Unmatched stop-bit values likewise fall back to StopBits.None.
	/// </summary>
	public static StopBits ToIoStopBits(this NwSerialPortStopBits sb) => sb switch
	{
		NwSerialPortStopBits.None => StopBits.None,
		NwSerialPortStopBits.One => StopBits.One,
		NwSerialPortStopBits.Two => StopBits.Two,
		NwSerialPortStopBits.OnePointFive => StopBits.OnePointFive,
		_ => StopBits.None
	};
}
