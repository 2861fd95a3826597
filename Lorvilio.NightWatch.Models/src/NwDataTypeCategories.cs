using System.ComponentModel;

namespace Lorvilio.NightWatch.Models
{
    /// <summary>
    /// Data type categories. This can be used to simplify data type selection, storage and processing.
    /// </summary>
    public enum NwDataTypeCategories
    {
        /// <summary>
        /// None found.
        /// </summary>
        [Description("None")]
        None = 0,
        /// <summary>
        /// SByte, Byte, Int16, UInt16, Int32, UInt32, Int64, UInt64
        /// </summary>
        [Description("Fixed Number")]
        NumericFixed = 10,
        /// <summary>
        /// Float, Double
        /// </summary>
        [Description("Floating Point Number")]
        NumericFloating = 11,
        /// <summary>
        /// True/False
        /// </summary>
        [Description("True/False")]
        Boolean = 20,
        /// <summary>
        /// String, Char, Char[]
        /// </summary>
        [Description("Text")]
        String = 30,
        /// <summary>
        /// DateTime
        /// </summary>
        [Description("Date And Time")]
        DateTime = 40,
        /// <summary>
        /// Guid
        /// </summary>
        [Description("Universal Unique Identifier")]
        Uuid = 50,
    }
}
