/*
 * Holds the settings for generating simulated data. GeneratorType picks the generator kind, and
 * each generator has its own option group, all created with defaults, so a new NwSimulationOptions
 * is fully populated. The attributes drive a property-grid editor (categories, display names,
 * expandable sub-objects) and System.Text.Json, which writes enums as names. Every generator
 * option class defined here derives from NwGeneratorOptionsBase and so carries Array and Timing
 * settings; the three numeric ones also carry Rounding. Several setters coerce out-of-range input
 * instead of throwing, so a read can return a different value than was written.
 */
using System;
using System.ComponentModel;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models.Simulation
{
    public class NwSimulationOptions
    {
        /// <summary>
        /// Constant string hidden from the property grid; as a public get-only property,
        /// System.Text.Json still writes it but does not read it back.
        /// </summary>
        [Browsable(false)]
        public string Type => "simulation_option";
        
        /// <summary>
        /// JsonStringEnumConverter makes this read and write as the enum member's name rather than
        /// its number.
        /// </summary>
        [Category("General")]
        [DisplayName("Data Generator Type")]
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public NwGeneratorTypes GeneratorType { get; set; }
        
        /// <summary>
        /// Each group starts as a fresh instance, so a new options object never has a null group;
        /// ExpandableObjectConverter lets a property grid open the group inline.
        /// </summary>
        [Category("Generator Options")]
        [DisplayName("Random Number Generator")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NwRandomNumberGeneratorOptions RandomNumberGeneration { get; set; } = new NwRandomNumberGeneratorOptions();
        
        [Category("Generator Options")]
        [DisplayName("Gaussian Random Number Generator")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NwGaussianNumberGeneratorOptions GaussianNumberGeneration { get; set; } = new NwGaussianNumberGeneratorOptions();
        
        [Category("Generator Options")]
        [DisplayName("Number Generator")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NwNumberGeneratorOptions NumberGeneration { get; set; } = new NwNumberGeneratorOptions();
        
        [Category("Generator Options")]
        [DisplayName("Boolean Generator")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NwBooleanGeneratorOptions BooleanGeneration { get; set; } = new NwBooleanGeneratorOptions();
        
        /// <summary>
        /// This group has no DisplayName, so a property grid shows the raw property name.
        /// </summary>
        [Category("Generator Options")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NwGuidGeneratorOptions GuidGeneratorOptions { get; set; } = new NwGuidGeneratorOptions();
        
        [Category("Generator Options")]
        [DisplayName("Date and Time Generator")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NwDateTimeGeneratorOptions DateTimeGeneratorOptions { get; set; } = new NwDateTimeGeneratorOptions();
        
        [Category("Generator Options")]
        [DisplayName("String Generator")]
        [TypeConverter(typeof(ExpandableObjectConverter))]
        public NwStringGeneratorOptions StringGeneratorOptions { get; set; } = new NwStringGeneratorOptions();

    }

    /// <summary>
    /// Each derived class gets its own Array and Timing objects, created per instance.
    /// </summary>
    public abstract class NwGeneratorOptionsBase
    {
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Array")]
        public NwGeneratorArrayOptions Array { get; set; } = new NwGeneratorArrayOptions();

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Timing")]
        public NwGeneratorTimingOptions Timing { get; set; } = new NwGeneratorTimingOptions();
    }

    public class NwGeneratorArrayOptions
    {
        private int _arrayItemCount = 12;
        
        [DisplayName("Array Item Count")]
        public int ArrayItemCount
        {
            get => _arrayItemCount;
            // A negative count falls back to 12 rather than throwing, while zero is kept. For
            // example, -5 reads back as 12, 0 as 0 and 40 as 40.
            set => _arrayItemCount = value < 0 ? 12 : value;
        }

        [DisplayName("Array")]
        public bool IsArray { get; set; }

    }
    
    public class NwGeneratorRoundingOptions
    {
        private int? _roundTo = null;
        [DisplayName("Round To Decimal Places")]
        [Description("Empty or a value between 0 and 15")]
        public int? RoundTo
        {
            get => _roundTo;
            set
            {
                // Null means no rounding and is kept as is; any other value is clamped to 0..15,
                // so -3 becomes 0 and 20 becomes 15.
                if (value == null)
                    _roundTo = null;
                else
                    _roundTo = value < 0 ? 0 : value > 15 ? 15 : value;
            }
        }
    }

    public class NwGeneratorTimingOptions
    {
        private int? _intervalInSecs;
        
        [DisplayName("Keep Last Value Interval (Seconds)")]
        public int? KeepLastValueIntervalInSecs 
        { 
            get => _intervalInSecs; 
            // Null and non-negative values are stored; a negative value becomes null, which
            // ShouldGenerate treats the same as no interval.
            set => _intervalInSecs = value == null ? null : value.Value >= 0 ? value.Value : null;
        }

        /// <summary>
        /// Returns true when nothing has been generated yet or no interval is set. Otherwise it
        /// returns true only once strictly more than the interval has passed since lastGeneratedOn,
        /// measured against local DateTime.Now.
        /// </summary>
        public bool ShouldGenerate(DateTime? lastGeneratedOn)
        {
            if (lastGeneratedOn is null)
                return true;

            if (!_intervalInSecs.HasValue)
                return true;
            
            var ts = TimeSpan.FromSeconds(_intervalInSecs.Value);
            // The comparison is strict: with a 10-second interval, exactly 10 seconds elapsed
            // gives false and 11 gives true; with 0, any positive elapsed time gives true.
            return (DateTime.Now - lastGeneratedOn.Value) > ts;
        }
    }

    public class NwRandomNumberGeneratorOptions : NwGeneratorOptionsBase
    {
        /// <summary>
        /// Each access returns a new instance, as do the other Default properties here, so a caller
        /// can change it without affecting anyone else.
        /// </summary>
        public static NwRandomNumberGeneratorOptions Default => new NwRandomNumberGeneratorOptions();
        
        [DisplayName("Minimum Value")]
        public double MinValue { get; set; } = 0;
        
        [DisplayName("Maximum Value")]
        public double? MaxValue { get; set; } = 100;
        
        [DisplayName("Only Positive Values")]
        public bool OnlyPositiveValues { get; set; } = true;

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Rounding")]
        public NwGeneratorRoundingOptions Rounding { get; set; } = new NwGeneratorRoundingOptions();
    }

    public class NwGaussianNumberGeneratorOptions : NwGeneratorOptionsBase
    {
        public static NwGaussianNumberGeneratorOptions Default => new NwGaussianNumberGeneratorOptions();
        
        [DisplayName("Mean")]
        public double Mean { get; set; } = 100;
        
        [DisplayName("Std. Deviation")]
        public double Deviation { get; set; } = 40;
        
        
        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Rounding")]
        public NwGeneratorRoundingOptions Rounding { get; set; }  = new NwGeneratorRoundingOptions();
    }
    
    public class NwNumberGeneratorOptions : NwGeneratorOptionsBase
    {
        public static NwNumberGeneratorOptions Default=> new NwNumberGeneratorOptions();
        
        [DisplayName("Start Value")]
        public double StartValue { get; set; } = 0;
        
        [DisplayName("Stop Value")]
        public double? EndValue { get; set; } = 100;
        
        [DisplayName("Increment By")]
        public double IncrementBy { get; set; } = 1;

        [TypeConverter(typeof(ExpandableObjectConverter))]
        [DisplayName("Rounding")]
        public NwGeneratorRoundingOptions Rounding { get; set; }  = new NwGeneratorRoundingOptions();
    }

    public class NwBooleanGeneratorOptions : NwGeneratorOptionsBase
    {
        public static NwBooleanGeneratorOptions Default => new NwBooleanGeneratorOptions();

        [DisplayName("Revert Current Value")]
        [Description("Revert current value. i.e: if current value is True on next run the value will be False")]
        public bool RevertCurrent { get; set; } = false;

        [DisplayName("Initial Value")]
        public bool InitialValue { get; set; } = false;
    }
    
    public class NwGuidGeneratorOptions : NwGeneratorOptionsBase
    {
        public static NwGuidGeneratorOptions Default => new NwGuidGeneratorOptions();
    }
}
