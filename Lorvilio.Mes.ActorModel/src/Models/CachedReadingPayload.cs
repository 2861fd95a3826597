/*
 * Holds one reading together with a flag recording whether it has been processed.
 */
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Models
{
    internal class CachedReadingPayload
    {
        public ReadingPayload  Reading   { get; set; }
        public bool            Processed { get; set; }
    }
}
