/*
 * Describes an OPC UA certificate store location that can be expanded in a property grid.
 */
using System.ComponentModel;

namespace Lorvilio.NightWatch.Models.OpcUa;

[TypeConverter(typeof(ExpandableObjectConverter))]
public class OpcUaCertificate
{
    public string StoreType { get; set; } = "Directory";
    public string? StorePath { get; set; }
    public string? SubjectName { get; set; } = null;

    /// <summary>
    /// Type and path must be non-blank, and the subject name is checked only when
    /// shouldHaveSubjectName is true.
    /// </summary>
    public bool IsValid(bool shouldHaveSubjectName = false)
    {
        return !string.IsNullOrWhiteSpace(StoreType)
            && !string.IsNullOrWhiteSpace(StorePath)
            && (shouldHaveSubjectName == false || !string.IsNullOrWhiteSpace(SubjectName));
    }

    public override string ToString()
    {
        return $"{nameof(OpcUaCertificate)}:Type={StoreType} | Path={StorePath} | Subject={SubjectName}";
    }
}
