/*
 * Holds per-reading processing and MES settings, with Category, DisplayName and Description
 * attributes grouping and labelling each field for ComponentModel-based editors; the numeric
 * prefixes keep those groups and names in order when sorted as text. Signal type and category live
 * as plain strings in SignalType and SignalCategory, and the JsonIgnore enum properties only parse
 * and write those strings, so JSON carries the string form. Browsable(false) hides the raw strings
 * and the read-only flags computed from the other settings. The two cycle enums are written by
 * name under both JSON libraries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models.Configuration;

public class ReadingDefinitionExtraProps
{
    [Category("001.Data Processing")]
    [DisplayName(@"01.Process On Change")]
    [Description("Reading values will be processed only on value changes")]
    public bool ProcessOnChange { get; set; }

    [Category("001.Data Processing")]
    [DisplayName(@"02.Do Not Publish")]
    [Description("Reading values will not be published to any sinks")]
    public bool DoNotPublishToSinks { get; set; }
    
    [Category("001.Data Processing")]
    [DisplayName(@"03.Hide From Dashboard")]
    [Description("If set to True, will not be displayed in desktop applications monitoring dashboard")]
    public bool HideFromDashboard { get; set; }
    
    [Category("002.MES")]
    [DisplayName(@"00.Do Not Process")]
    [Description("This signal will not be processed by Core MES")]
    public bool MesDoNotProcess { get; set; }
    
    [Category("002.MES")]
    [DisplayName(@"00.Exclude From OEE")]
    [Description("This signal will be processed by Core MES but will not be included in OEE calculations and reports")]
    public bool ExcludeFromOee { get; set; }
    
    /// <summary>
    /// Read-only inverse of MesDoNotProcess, so the default of false there means the signal is
    /// processed; it has no setter and cannot be set directly.
    /// </summary>
    [Browsable(false)]
    public bool MesProcess => !MesDoNotProcess;

    /// <summary>
    /// Backing text for SignalTypeEnum; this string, not the enum, is what JSON serialization
    /// keeps, and IsValidCycleSignalForUndefinedStoppage compares it directly.
    /// </summary>
    [Browsable(false)]
    public string SignalType { get; set; }

    [JsonIgnore] 
    [Category("002.MES")]
    [DisplayName(@"01.Signal Type")]
    [Description(
        "This value is used as a signal type hint for the MES system. MES supports STOP, COUNT, PULSE_COUNT, PULSE_COUNT_RESET, STATUS, WORK_ORDER_NO, STOCK_NO, SCRAP, PROD_ERROR, ALERT_SIGNAL, ALERT_ARRAY, STOCK_CYCLE")]
    public NwSignalTypes SignalTypeEnum
    {
        // Enum.TryParse matches member names case-sensitively and also accepts numeric text; when
        // the text is null or matches nothing it writes the enum's zero value into r, so that is
        // what is returned.
        get
        {
            var r = NwSignalTypes.None;
            Enum.TryParse(SignalType, out r);
            return r;
        }
        set
        {
            // Stores the member name, e.g. STOCK_CYCLE, which the getter parses back to the same
            // value.
            SignalType = value.ToString();
        }
    }

    [Browsable(false)]
    public string SignalCategory { get; set; }

    [JsonIgnore]
    [Category("002.MES")]
    [DisplayName(@"02.Signal Category")]
    [Description("This value is used as a signal category hint for the MES system. MES supports PLANNED and UNPLANNED signal categories for stoppages")]
    public NwSignalCategory SignalCetagoryEnum
    {
        // Parses SignalCategory by the same rules as the SignalTypeEnum getter, including the zero
        // value on null or unmatched text.
        get
        {
            var r = NwSignalCategory.None;
            Enum.TryParse(SignalCategory, out r);
            return r;
        }
        set
        {
            SignalCategory = value.ToString();
        }
    }
    
    [Category("003.MES Stoppage")]
    [DisplayName(@"03.Planned Duration (Milliseconds)")]
    [Description("If signal type is STOP and stoppages signal category is PLANNED you can define a planned duration in milliseconds for the stoppage. If a planned stoppage exceeds the planned duration the stoppage slices may automatically be split into two stoppages; one planned and one unplanned")]
    public double? StoppagePlannedDurationMilliseconds { get; set; }

    [Category("002.MES")]
    [DisplayName(@"04.Signal Priority")]
    [Description("This value is used to determine priorities of the concurrent signals which affect MES calculations. Greater values mean higher priority and MES uses the priority for stoppages automatically")]
    public int? SignalPriority { get; set; }

    [Category("002.MES")]
    [DisplayName(@"05.Signal Start Value")]
    [Description("Stoppage starts when the specified value is detected. This value is used if Signal Type is a STOP signal or ALERT.")]
    public string StopStartValue { get; set; }

    [Category("002.MES")]
    [DisplayName(@"06.Signal End Value")]
    [Description("Stoppage ends when the specified value is detected.This value is used if Signal Type is a STOP signal or ALERT.")]
    public string StopEndValue { get; set; }
    
    [Category("003.MES Stoppage")]
    [DisplayName(@"07. Discard All Counters")]
    [Description("If set to TRUE, when stoppage starts COUNT, SCRAP and PROD_ERROR values are not recorded during the stoppage. This value is used if Signal Type is a STOP.")]
    public bool DiscardAllCounters { get; set; }

    /// <summary>
    /// Starts as an empty list rather than null, so entries can be added without a null check.
    /// </summary>
    [Category("003.MES Stoppage")]
    [DisplayName(@"08. Discard Counter Uids")]
    [Description("If set to TRUE, when stoppage starts specified COUNT, SCRAP and PROD_ERROR signal values are not recorded during the stoppage. This value is used if Signal Type is a STOP.")]
    public List<Guid> DiscardCounterUids { get; set; } = new List<Guid>();

    [Category("004.MES Counter")]
    [DisplayName(@"01.Is Long Cycle Counter")]
    [Description("When set to true, slice is persisted on counter value changes. This value can be set only for COUNT,SCRAP and PROD_ERROR SignalTypes.")]
    public bool IsLongCycleCounter { get; set; }

    /// <summary>
    /// Example: previous 100, current 97, threshold 5 gives 100 &gt; 97 and a drop of 3 &lt;= 5, so
    /// the slice is an anomaly; current 90 gives a drop of 10, above the threshold, so it is not.
    /// </summary>
    [Category("004.MES Counter")]
    [DisplayName(@"02.Counter Anomaly Threshold")]
    [Description("If specified, counter slice matching the following condition is marked as anomaly. Condition => \"(PreviousSlice.CurrentValue > CurrentSlice.CurrentValue) AND (PreviousSlice.CurrentValue - CurrentSlice.CurrentValue <= Threshold)\". This value can be set only for COUNT,SCRAP and PROD_ERROR SignalTypes.")]
    public double? CounterAnomalyThreshold { get; set; }
    
    [Category("004.MES Counter")]
    [DisplayName(@"03.Reset Pulse Counter Uids")]
    [Description("Pulse Counter Uids to be reset when Signal Starts. This value is valid if Signal Type is PULSE_COUNT_RESET")]
    public List<Guid> ResetPulseCounterUids { get; set; } = new List<Guid>();
    
    /// <summary>
    /// True only when the list is non-null and holds at least one entry other than Guid.Empty; a
    /// null, empty or all-Guid.Empty list gives false.
    /// </summary>
    [Browsable(false)]
    public bool HasValidResetPulseCounterUid => ResetPulseCounterUids?.Exists(x => x != Guid.Empty) ?? false;

    /// <summary>
    /// Serialized as the enum name rather than its number, by System.Text.Json and Newtonsoft.Json
    /// alike (the Kafka schema registry serializer writes with the latter).
    /// </summary>
    [Category("005.MES Cycle")]
    [DisplayName(@"01.Stock Cycle Type")]
    [Description("This value is used with STOCK_CYCLE signal type")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public NwCycleTypes? StockCycleType { get; set; }
    
    [Category("005.MES Cycle")]
    [DisplayName(@"02.Stock Cycle Duration Type")]
    [Description("This value is used with STOCK_CYCLE signal type")]
    [JsonConverter(typeof(JsonStringEnumConverter))]
    [Newtonsoft.Json.JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
    public NwCycleDurationTypes? StockCycleDurationType { get; set; }
    
    [Category("005.MES Cycle")]
    [DisplayName(@"03.Stock Reading Def Uid")]
    [Description("Specify the stock reading definition uid the cycle signal is correlated with. Valid only if signal type is CYCLE")]
    public Guid? CycleStockReadingDefUid { get; set; }
    
    /// <summary>
    /// Both conditions must hold; the raw SignalType string is compared with the STOCK_CYCLE member
    /// name exactly, which is the form the SignalTypeEnum setter writes, so differently cased text
    /// fails here.
    /// </summary>
    [Browsable(false)]
    public bool IsValidCycleSignalForUndefinedStoppage => StockCycleType.IsValidCycleSignalForUndefinedStoppage(StockCycleDurationType) 
                                                          && SignalType == NwSignalTypes.STOCK_CYCLE.ToString();
    
    /// <summary>
    /// Unlike the property above, this depends only on StockCycleType and does not check
    /// SignalType.
    /// </summary>
    [Browsable(false)]
    public bool IsValidCycleTypeForUndefinedStoppage => StockCycleType.IsValidCycleTypeForUndefinedStoppage();
}
