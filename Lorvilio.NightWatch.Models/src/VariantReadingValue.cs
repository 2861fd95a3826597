/*
 * Forwards to DataReadingValue unchanged; index and correlationId default to null.
 */
namespace Lorvilio.NightWatch.Models;

public class VariantReadingValue : DataReadingValue
{
    public VariantReadingValue(Guid readingDefinitionUid, object value, int? index = null, long? correlationId = null) : base(readingDefinitionUid, value, index, correlationId)
    {
    }
}
