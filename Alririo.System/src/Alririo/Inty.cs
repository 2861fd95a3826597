/*
 * Wraps a plain int whose two extreme values act as the infinities, while every other value is an
 * ordinary number. Ints convert in implicitly, and the raw int comes back only through the
 * explicit cast.
 */
namespace Alririo
{
    /// <summary>
    /// An int whose extremes stand for the infinities: int.MinValue is -oo and int.MaxValue is oo,
    /// so MaxValue is int.MaxValue - 1 and MaxValue + 1 is PositiveInfinity.
    /// </summary>
    public readonly struct Inty
    {
        /// <summary>
        /// default(Inty) wraps 0, a finite value.
        /// </summary>
        private readonly int value;

        public Inty(int value)
        {
            this.value = value;
        }

        public static Inty NegativeInfinity
        {
            get { return new Inty(int.MinValue); }
        }

        public static Inty PositiveInfinity
        {
            get { return new Inty(int.MaxValue); }
        }

        public static Inty MaxValue
        {
            get { return new Inty(int.MaxValue - 1); }
        }

        public bool IsNegativeInfinity
        {
            get { return value == int.MinValue; }
        }

        public bool IsPositiveInfinity
        {
            get { return value == int.MaxValue; }
        }

        public bool IsInfinity
        {
            get { return IsNegativeInfinity || IsPositiveInfinity; }
        }

        /// <summary>
        /// Because this conversion is implicit, an int.MinValue or int.MaxValue passed where an
        /// Inty is expected becomes an infinity without a cast.
        /// </summary>
        public static implicit operator Inty(int value)
        {
            return new Inty(value);
        }

        public static explicit operator int(Inty value)
        {
            return value.value;
        }

        public override string ToString()
        {
            // For example, new Inty(42) prints 42, while new Inty(int.MaxValue) prints oo.
            return IsNegativeInfinity ? "-oo" : IsPositiveInfinity ? "oo" : value.ToString();
        }
    }
}
