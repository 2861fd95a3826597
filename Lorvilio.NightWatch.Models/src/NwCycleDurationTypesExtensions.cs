/*
 * Maps cycle duration units to one-letter codes and to millisecond multipliers. Enum values that
 * are not listed throw NotImplementedException.
 */
using System;

namespace Lorvilio.NightWatch.Models
{
    public static class NwCycleDurationTypesExtensions
    {
        /// <summary>
        /// A null unit maps to a null code instead of throwing.
        /// </summary>
        public static string Code(this NwCycleDurationTypes? cycleType)
        {
            return cycleType switch
            {
                NwCycleDurationTypes.Milliseconds => "L",
                NwCycleDurationTypes.Seconds => "S",
                NwCycleDurationTypes.Minutes => "M",
                NwCycleDurationTypes.Hours => "H",
                NwCycleDurationTypes.Days => "D",
                null => null,
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// Minutes gives 60000, so 5 minutes is 300000 ms. The Days multiplier times 25 exceeds
        /// int.MaxValue, so large products need long arithmetic.
        /// </summary>
        public static int MillisecondsMultiplier(this NwCycleDurationTypes cycleType)
        {
            return cycleType switch
            {
                NwCycleDurationTypes.Milliseconds => 1,
                NwCycleDurationTypes.Seconds => 1000,
                NwCycleDurationTypes.Minutes => 60000,
                NwCycleDurationTypes.Hours => 3600000,
                NwCycleDurationTypes.Days => 86400000,
                _ => throw new NotImplementedException(),
            };
        }
    }
}
