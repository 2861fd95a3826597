/*
 * Sorts signals into planned or unplanned, with None at 0 for unset.
 */
namespace Lorvilio.NightWatch.Models
{
    public enum NwSignalCategory
    {
        None = 0,
        PLANNED = 1,
        UNPLANNED = 2,
    }
}
