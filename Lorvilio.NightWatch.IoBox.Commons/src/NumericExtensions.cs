/*
 * Range tests on int and nullable int, with NotBetween defined as the negation of Between.
 */
namespace Lorvilio.NightWatch.IoBox.Commons
{
    public static class NumericExtensions
    {
        /// <summary>
        /// Both bounds are inclusive, so 5.Between(1, 5) is true; when start exceeds end, no value
        /// matches.
        /// </summary>
        public static bool Between(this int value, int start, int end)
        {
            return value >= start && value <= end;
        }

        public static bool Between(this int? value, int start, int end)
        {
            if (!value.HasValue)
            {
                return false;
            }

            return value.Value.Between(start, end);
        }

        public static bool NotBetween(this int value, int start, int end)
        {
            return !value.Between(start, end);
        }

        public static bool NotBetween(this int? value, int start, int end)
        {
            // Between returns false for null, so NotBetween returns true for null.
            return !value.Between(start, end);
        }
    }
}
