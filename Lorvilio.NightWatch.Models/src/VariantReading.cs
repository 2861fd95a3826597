/*
 * Passes all seven arguments unchanged to DataReading and adds no members of its own.
 */
namespace Lorvilio.NightWatch.Models;

public class VariantReading : DataReading
{
    public VariantReading(Guid deviceUid, Guid unitUid, string unitName, Guid readingDefinitionUid, string? measurementUnit, NwDataTypes dataType, DateTimeOffset receivedOn) 
        : base(deviceUid, unitUid, unitName, readingDefinitionUid, measurementUnit, dataType, receivedOn)
    {
    }
}
