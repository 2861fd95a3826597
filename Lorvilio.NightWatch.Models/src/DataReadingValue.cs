using System.Linq;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models;

/// <summary>
/// Base for a single sensor reading; the constructor accepts only Double, String, Guid or DateTime
/// values, matched by exact runtime type.
/// </summary>
public abstract class DataReadingValue
{
    private static List<Type> SupportedTypes;
    
    /// <summary>
    /// Static constructor fills the list before any instance or IsTypeSupported call can read it.
    /// </summary>
    static DataReadingValue()
    {
        SupportedTypes = new List<Type>();
        SupportedTypes.Add(typeof(Double));
        SupportedTypes.Add(typeof(String));
        SupportedTypes.Add(typeof(Guid));
        SupportedTypes.Add(typeof(DateTime));
    }

    public DataReadingValue(Guid readingDefinitionUid, Object value, int? index = default, long? correlationId = default)
    {
        // Null is rejected up front because GetType would otherwise throw NullReferenceException.
        if(value == null)
            throw new ArgumentNullException(nameof(value));

        var clrValueType = value.GetType();
        
        // Exact type match, so boxed int, float or decimal values are rejected; convert to Double
        // first.
        if(!IsTypeSupported(clrValueType))
            throw new NotSupportedException($"Value type is not supported. Supported types are: {string.Join(",", SupportedTypes.Select(x=>x.Name))}");

        // Only Double counts as numeric; all other supported types leave IsNumeric false.
        IsNumeric = clrValueType == typeof(Double);
        Value = value;
        ClrType = clrValueType;
        Index = index;
        CorrelationId = correlationId;

        // Key is built once from the constructor arguments, so later setting Index does not change
        // Key.
        Key = new DataReadingValueKey(readingDefinitionUid, index);
    }

    public DataReadingValueKey Key { get; protected set; }
    
    /// <summary>
    /// Represents the value to save. It is not double type because it can save other data rather than
    /// simple floating point values. It allows also string, guid and date times which are represented in JSON.
    /// However you must keep in mind that your value is serialized as Json, please approve that whatever
    /// you want to place also has support to Json de/serialization.
    /// For C# related classes you can use JsonConverter attribute on the model to specify the converter.   
    /// </summary>
    public  Object  Value   {get; protected set;}
    
    /// <summary>
    /// Represents the underlying .NET type of the value.
    /// </summary>
    [JsonIgnore]
    public Type     ClrType {get; private set; }
    
    /// <summary>
    /// A suffix that can be used to reflect more data from the same definition. This can be linked to your
    /// enumeration on other node definitions. You can use this field in many ways:
    /// - Use it as a metric suffix, so multiple metrics are kept at the same node
    /// - Use it as a list which is associated with <see cref="Key"/>. This means all datas however be kept in the same
    /// collection on both database and on the memory model of it. 
    /// </summary>
    public int?     Index   {get; set;}
    
    /// <summary>
    /// A unique id which helps to identify all reading values with the same
    /// scan loop upload.
    /// </summary>
    public long? CorrelationId { get; set; }

    public bool IsNumeric { get; private set; }

    public static bool IsTypeSupported(Type type) => SupportedTypes.Contains(type);
    
    public static bool IsTypeSupported<T>() => SupportedTypes.Contains(typeof(T));
    
    
}
