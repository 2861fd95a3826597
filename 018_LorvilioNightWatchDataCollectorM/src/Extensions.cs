using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.NightWatch.DataCollector.Modbus;

internal static class Extensions
{
    public static double ConvertTo(this ushort[] registers, NwDataTypes dataType)
    {
        switch (dataType)
        {
            case NwDataTypes.U8:
                // Keeps only the low byte of the first register, so 0x1234 reads as 52 (0x34).
                return (byte)registers[0];
            case NwDataTypes.UInt16:
                return registers[0].ToUInt16();
            case NwDataTypes.Int16:
                return registers[0].ToInt16();
            case NwDataTypes.UInt32:
                // Passing through float keeps 24 significant bits, so 16777217 reads back as
                // 16777216.
                return (float)registers.ToUInt32();
            case NwDataTypes.Int32:
                return (float)registers.ToInt32();
            case NwDataTypes.UInt64:
                return (float)registers.ToUInt64();
            case NwDataTypes.Float:
                return registers.ToFloat();
            default:
                return 0;
        }
    }
}
