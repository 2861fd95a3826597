/*
 * Describes one signal to read: its address, data type, PLC or path details and array slice, plus
 * an optional variable name, a basic expression or an advanced evaluator method. Calculate turns a
 * raw value into a scaled one. Derived properties classify the definition and normalise the slice
 * bounds. CreateUndefinedStoppage builds a fixed, system-generated stop signal.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Lorvilio.NightWatch.Models.Plc;
using Lorvilio.NightWatch.Models.Simulation;

namespace Lorvilio.NightWatch.Models.Configuration
{
    public class ReadingDefinition : NamedModel
    {
        [Category("Definition")]
        public bool? Enabled { get; set; } = true;

        [Category("Definition")]
        public ushort Address { get; set; }

        [Category("Data")]
        public ushort NumberOfPoints => this.DataType.NumberOfPoints();

        [Category("Expressions")]
        public string? Expression { get; set; }
        
        /// <summary>
        /// A blank expression is shown as "...".
        /// </summary>
        [Category("Expressions")]
        public string? ExpressionInfo => String.IsNullOrWhiteSpace( Expression ) ? "..." : Expression.Truncate( 50 );

        /// <summary>
        /// An advanced method name alone is enough to count as an expression, even with a blank
        /// Expression; IsBasicExpression needs the text and no method name, so one definition can
        /// be an expression without being a basic one.
        /// </summary>
        [Category("Expressions")]
        public bool IsExpression => UseAdvancedEvaluatorMethod || !String.IsNullOrWhiteSpace( Expression );

        [Category("Expressions")]
        public bool IsBasicExpression => !this.UseAdvancedEvaluatorMethod && !String.IsNullOrWhiteSpace( Expression ); 

        [Category("Expressions")]
        public string? AdvancedEvaluatorMethodName { get; set; }

        [Category("Expressions")]
        public bool UseAdvancedEvaluatorMethod => !string.IsNullOrWhiteSpace( AdvancedEvaluatorMethodName );

        [Category("Expressions")]
        public string? VariableName { get; set; }

        /// <summary>
        /// Device.AllVariables selects definitions through this flag together with Enabled.
        /// </summary>
        public bool IsVariable => !String.IsNullOrWhiteSpace( VariableName );

        [Category("Arrays")]
        public int? ArrayStartIdx { get; set; }

        [Category("Arrays")]
        public int? ArrayEndIdx { get; set; }

        [Category("PLC - S7"),JsonConverter(typeof(JsonStringEnumConverter))]
        public PlcDataTypes PlcDataType { get; set; }

        [Category("PLC - S7")]
        public int PlcDataBlock { get; set; }

        [Category("PLC - S7")]
        public int PlcArraySize { get; set; } = 1;

        /// <summary>
        /// The default size of 1 means a single value; only a size of 2 or more counts as an array.
        /// </summary>
        [Category("PLC - S7")]
        public bool IsPlcArray => PlcArraySize > 1;

        [Category("PLC - S7")]
        public byte BitAdr { get; set; }

        [Browsable(false)]
        public bool IsSystemGeneratedSignal { get; set; }

        [Category("Definition")]
        public string MeasurementUnit { get; set; }

        [Category("Residuals")]
        public string? ResidualForReadingDefName { get; set; }
        
        [Category("Residuals")]
        public bool IsResidual => !String.IsNullOrWhiteSpace( ResidualForReadingDefName );

        /// <summary>
        /// Divisor, Multiplier and Constant feed Calculate and Formula; the defaults 1, 1 and 0
        /// leave values unchanged.
        /// </summary>
        [Category("Definition")]
        public double Divisor { get; set; } = 1;

        [Category("Definition")]
        public double Multiplier { get; set; } = 1;

        [Category("Definition")]
        public double Constant { get; set; } = 0;

        [Category("Definition")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NwSimulationOptions Simulation { get; set; } = new NwSimulationOptions();

        [Category("Data"),JsonConverter(typeof(JsonStringEnumConverter))]
        public NwDataTypes DataType { get; set; }

        [Category("Aggregation"), DisplayName("Aggregate Value"), JsonConverter(typeof(JsonStringEnumConverter))]
        public NwReadingAggregations AggregationMethod { get; set; }

        [Category("MES"),TypeConverter(typeof(ExpandableObjectConverter))]
        public ReadingDefinitionExtraProps ExtraProps { get; set; } = new ReadingDefinitionExtraProps();

        [Category("Data")]
        public double? RawThresholdValue { get; set; }

        /// <summary>
        /// Worked example: value 10, multiplier 2, divisor 4, constant 1 gives 10 * 2 / 4 + 1 = 6.
        /// A divisor of 0 returns 0 rather than dividing.
        /// </summary>
        public double Calculate(double value)
        {
            if (this.Divisor == 0)
                return 0;

            return (value * this.Multiplier) / this.Divisor + Constant;
        }

        /// <summary>
        /// Text form of Calculate using the reading's name in place of the value; unlike Calculate,
        /// it has no special case for a zero divisor.
        /// </summary>
        public string Formula => $"( ({Name} * {Multiplier}) / {Divisor}) + {Constant}";

        [Category("PLC - Allen-Bradley, Rockwell, Omron")]
        public string? Path { get; set; } = "1,0";

        /// <summary>
        /// False for a null index or when there is no valid slice; otherwise the check includes
        /// both ends, so slice (3,7) accepts 3 and 7.
        /// </summary>
        public Boolean IsIndexInRange(int? index)
        {
            if (index == null || HasSlice == false)
                return false;

            return index >= this.Slice.Item1 && index <= this.Slice.Item2;
        }

        /// <summary>
        /// A missing bound borrows the other one. The slice is valid when the start is 0 or more
        /// and not past the end. Both bounds null gives null comparisons, which are false, so the
        /// slice is invalid.
        /// </summary>
        [Category("Arrays")]
        private Boolean IsSliceValid => (this.ArrayStartIdx ?? this.ArrayEndIdx) >= 0 
                                     && (this.ArrayStartIdx ?? this.ArrayEndIdx) <= ( this.ArrayEndIdx ?? this.ArrayStartIdx );

        /// <summary>
        /// Worked example: start 2 with no end gives (2,2); start 3 and end 7 gives (3,7); start 5
        /// and end 3, or start -1, gives (null, null).
        /// </summary>
        [Category("Arrays")]
        public (int?, int?) Slice => !IsSliceValid ? (null, null) 
                                     : ((this.ArrayStartIdx ?? this.ArrayEndIdx), (this.ArrayEndIdx ?? this.ArrayStartIdx));

        [Category("Arrays")]
        public bool HasSlice => Slice.Item1 != null && Slice.Item2 != null && Slice.Item1 <= Slice.Item2;

        /// <summary>
        /// Counts both ends: slice (3,7) gives 5 items and (2,2) gives 1; there is no count without
        /// a valid slice.
        /// </summary>
        [Category("Arrays")]
        public int? ArrayItemCount => HasSlice ? Slice.Item2.Value - Slice.Item1.Value + 1 : null;

        /// <summary>
        /// These MES shortcuts are left out of JSON and persist through ExtraProps. Reading returns
        /// false when ExtraProps is null, and writing creates ExtraProps first, so neither side
        /// throws.
        /// </summary>
        [JsonIgnore, Category("MES")]
        public bool MesProcessOnChange
        {
            get => ExtraProps?.ProcessOnChange ?? false;
            set
            {
                if (ExtraProps == null)
                    ExtraProps = new ReadingDefinitionExtraProps();

                ExtraProps.ProcessOnChange = value;
            }
        }

        [JsonIgnore, Category("MES")]
        public bool MesDoNotProcess
        {
            get => ExtraProps?.MesDoNotProcess ?? false;
            set
            {
                if (ExtraProps == null)
                    ExtraProps = new ReadingDefinitionExtraProps();

                ExtraProps.MesDoNotProcess = value;
            }
        }

        public override string ToString()
        {
            if (string.IsNullOrWhiteSpace(this.Name))
                return base.ToString();
            return $"'{this.Name}'[Address={this.Address}, DataType={this.DataType}]";
        }

        public override string type { get { return "reading_def"; } }

        /// <summary>
        /// Each call returns a new instance with the fixed undefined-stoppage id. It is enabled and
        /// marked system generated, and its extra properties make it a STOP signal. That signal is
        /// processed on change, is not published to sinks, has the lowest possible int priority and
        /// uses "1" and "0" as its start and end values.
        /// </summary>
        public static ReadingDefinition CreateUndefinedStoppage() => new ReadingDefinition
        {
            Uid = SignalConsts.UndefinedStoppageReadingDefId,
            Name = "Undefined Stoppage",
            DisplayName = "Undefined Stoppage",
            DataType = NwDataTypes.Int32,
            Description = "System generated reading definition",
            Enabled  = true,
            IsSystemGeneratedSignal  = true,
            ExtraProps = new ReadingDefinitionExtraProps
            {
                ProcessOnChange = true,
                DoNotPublishToSinks = true,
                SignalTypeEnum = NwSignalTypes.STOP,
                SignalPriority = int.MinValue,
                SignalCategory = "UNPLANNED",
                StopStartValue = "1",
                StopEndValue = "0",
            }
        };
    }
}
