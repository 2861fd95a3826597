/*
 * Extension methods pull the numeric or the variant reading values out of a mixed list, keeping
 * their order; each call returns a new list, or an empty one when the list is null.
 */
namespace Lorvilio.NightWatch.Models;

public static class DataReadingValueExtensions
{
    public static List<NumericReadingValue> FilterNumericReadingValues(this List<DataReadingValue>? values)
    {
        return values?.Where(c => c is NumericReadingValue).Cast<NumericReadingValue>().ToList() ?? new();
    }
    
    public static List<VariantReadingValue> FilterVariantReadingValues(this List<DataReadingValue>? values)
    {
        return values?.Where(c => c is VariantReadingValue).Cast<VariantReadingValue>().ToList() ?? new();
    }
    
    
    public static List<VariantReadingValue> FilterVariantReadingValues(this List<DataReadingValue>? values, Type clrType)
    {
        // The match on ClrType is exact equality with the value's runtime type, so passing
        // typeof(object) or a base type finds nothing.
        return values?.Where(c => c is VariantReadingValue && c.ClrType == clrType).Cast<VariantReadingValue>().ToList() ?? new();
    }
}
