/*
 * Decodes a number from a 16-bit register array according to NwDataTypes, using conversion helpers
 * on the registers. The double Calculate is an identity step applied to each decoded value.
 */
using Newtonsoft.Json;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Configuration;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models
{
    public static class NumericValueCalculationExtensions
    {
        public static double Calculate(this NwDataTypes dataType, ushort[] registers)
        {
            double value = 0;

            // U8, U16 and S16 read only registers[0], so an empty array throws
            // IndexOutOfRangeException. The wider types hand the whole array to the helpers.
            switch (dataType)
            {
                case NwDataTypes.U8:
                    // The byte cast keeps only the low 8 bits, so register 0x1234 yields 0x34,
                    // which is 52.
                    value = ((double)(byte)registers[0]).Calculate();
                    break;
                case NwDataTypes.U16:
                    value = ((double)registers[0].ToUInt16()).Calculate();
                    break;
                case NwDataTypes.S16:
                    value = ((double)registers[0].ToInt16()).Calculate();
                    break;
                case NwDataTypes.U32:
                    value = ((double)registers.ToUInt32()).Calculate();
                    break;
                case NwDataTypes.S32:
                    value = ((double)registers.ToInt32()).Calculate();
                    break;
                case NwDataTypes.UL:
                    value = ((double)registers.ToUInt64()).Calculate();
                    break;
                case NwDataTypes.Float:
                    value = ((double)registers.ToFloat()).Calculate();
                    break;
                default:
                    // Types not listed here fall through and return 0.
                    break;
            }

            return value;
        }

        public static double Calculate(this double rawValue)
        {
            // Returns its input unchanged.
            return rawValue;
        }
    }
}
