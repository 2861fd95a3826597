/*
 * Holds the latest and previous energy value for one key. SetCurrent shifts them and returns the
 * difference, which is null until two values exist; for example, 10 then 12.5 gives 2.5.
 */
namespace Lorvilio.NightWatch.Models
{
    public class DcasEnergyValuePair
    {
        public DcasEnergyValue Current { get; private set; }
        public DcasEnergyValue Prev { get; private set; }

        public double? EnergyDiffValue => Current?.EnergyValue - Prev?.EnergyValue;

        public double? SetCurrent(DcasEnergyValue value)
        {
            Prev = Current;
            Current = value;

            return this.EnergyDiffValue;
        }
    }

}
