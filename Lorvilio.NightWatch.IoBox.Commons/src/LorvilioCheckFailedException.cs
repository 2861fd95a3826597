/*
 * Exception type thrown by Checks when a predicate reports failure.
 */
namespace Lorvilio.NightWatch.IoBox.Commons
{
    public class LorvilioCheckFailedException : LorvilioException
    {
        public LorvilioCheckFailedException() : base()
        {
        }
    }
}
