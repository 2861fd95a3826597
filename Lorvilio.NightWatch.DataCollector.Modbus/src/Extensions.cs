/*
 * Turns the holding registers read for one Modbus value into a double by the reading's data type;
 * the collector slices the register buffer into NumberOfPoints-long pieces and calls this once per
 * value.
 */
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.NightWatch.DataCollector.Modbus;

public static class Extensions
{
    public static double ConvertTo(this ushort[] registers, NwDataTypes dataType)
    {
        switch (dataType)
        {
            case NwDataTypes.U8:
                // Keeps only the low byte of the first register, so 0x1234 reads as 52 (0x34).
                return (byte)registers[0];
            case NwDataTypes.U16:
                return registers[0].ToUInt16();
            case NwDataTypes.S16:
                return registers[0].ToInt16();
            case NwDataTypes.U32:
                return registers.ToUInt32();
            case NwDataTypes.S32:
                return registers.ToInt32();
            case NwDataTypes.UL:
                return registers.ToUInt64();
            case NwDataTypes.Float:
                return registers.ToFloat();
            // An unhandled data type gives 0 rather than an error, so the reading still yields a
            // value.
            default:
                return 0;
        }
    }
}
