/*
 * Turns one pipe-separated log line of 19 readings into typed signals. A static table, built once,
 * maps each position from 0 to 18 to a signal name and a converter. The device id and the three
 * flags use integer conversion, and the temperature, humidity and pressure readings and their set
 * limits use decimal parsing with the en-US number format. CanParse gates Parse by counting the
 * non-blank pieces. Parse then walks the trimmed pieces by index, looks up the converter for each
 * position, keeps every signal returned and stamps them all with one receive time.
 */
using System.ComponentModel;
using System.Globalization;
using Lorvilio.NightWatch.IoBox.Commons;
using Lorvilio.NightWatch.TimeService;

namespace Lorvilio.NightWatch.IoBox.Parsers;

public class DatLogSignalParser : SignalParser
{
    /// <summary>
    /// Keyed by position and name together, so a lookup by position alone has to scan the keys. The
    /// two converter instances are shared between entries and hold no per-call state.
    /// </summary>
    private static Dictionary<(int Position, string Name), RawValueToSignalConverterBase> _signalLookup;

    static DatLogSignalParser()
    {
        _signalLookup = new Dictionary<(int, string), RawValueToSignalConverterBase>();

        // DeviceId and the three Is* flags all come out of this one instance as int signals, not
        // bool.
        var boolNumberConverter = new RawValueToSignalConverter<int>();
        // en-US fixes '.' as the decimal separator, so parsing doesn't depend on the machine's
        // current culture.
        var decimalConverter = new RawValueToDecimalSignalConverter("en-US");

        _signalLookup.Add((0, "DeviceId"), boolNumberConverter);
        _signalLookup.Add((1, "EnvironmentTemperature"), decimalConverter);
        _signalLookup.Add((2, "EnvironmentHumidity"), decimalConverter);
        _signalLookup.Add((3, "Pressure"), decimalConverter);
        _signalLookup.Add((4, "ChamberTemperature"), decimalConverter);
        _signalLookup.Add((5, "NearTemperature"), decimalConverter);
        _signalLookup.Add((6, "IsChamberGateOpen"), boolNumberConverter);
        _signalLookup.Add((7, "IsPowerExist"), boolNumberConverter);
        _signalLookup.Add((8, "IsSDCardExist"), boolNumberConverter);

        _signalLookup.Add((9, "EnvironmentTemperatureSetMax"), decimalConverter);
        _signalLookup.Add((10, "EnvironmentTemperatureSetMin"), decimalConverter);
        _signalLookup.Add((11, "EnvironmentHumiditySetMax"), decimalConverter);
        _signalLookup.Add((12, "EnvironmentHumiditySetMin"), decimalConverter);
        _signalLookup.Add((13, "PressureSetMax"), decimalConverter);
        _signalLookup.Add((14, "PressureSetMin"), decimalConverter);
        _signalLookup.Add((15, "ChamberTemperatureSetMax"), decimalConverter);
        _signalLookup.Add((16, "ChamberTemperatureSetMin"), decimalConverter);
        _signalLookup.Add((17, "NearTemperatureSetMax"), decimalConverter);
        _signalLookup.Add((18, "NearTemperatureSetMin"), decimalConverter);
    }

    /// <summary>
    /// Must equal the number of table entries: a line is accepted only with exactly this many
    /// non-blank pieces.
    /// </summary>
    private const int MAX_VALUE_COUNT = 19;

    public override bool CanParse(string data)
    {
        if (data is null)
            return false;

        // Blank or whitespace-only pieces aren't counted. For example, 19 values joined by 18
        // pipes count as 19 and pass, while 18 values are rejected.
        var valueCount = data.Split('|')?.ToList()?.Count(x => !x.IsNullOrWhiteSpace());
        return valueCount == MAX_VALUE_COUNT;
    }

    public override List<Signal> Parse(SignalSource source, string sender, string data)
    {
        // Rejected input gives null, not an empty list, so callers must check for null.
        if (!CanParse(data))
            return null;

        // Read once so that every signal from this line gets the same timestamp.
        var now = NwTimeService.UtcNow;
        var result = new List<Signal>();
        // Pieces are trimmed here, so a space-padded value still parses. Indexes count every
        // piece, blank ones included.
        var raws = data.Split('|').Select(x => x.Trim()).ToArray();
        for (int i = 0; i < raws.Length; i++)
        {
            var raw = raws[i];

            // When no key has position i, FirstOrDefault returns the default tuple (0, null),
            // which isn't a key. The converter is then null and the piece is skipped.
            var mapKey = _signalLookup.Keys.FirstOrDefault(kvp => kvp.Position == i);
            var converter = _signalLookup.ContainsKey(mapKey) ? _signalLookup[mapKey] : null;
            if (converter is not null)
            {
                var name = mapKey.Name;
                // The trimmed piece is passed as both value and raw. A null result, such as an
                // unparsable decimal, drops just this piece.
                var signal = converter.Convert(source, sender, name, raw, i, i + 1, raw);
                if (signal is not null)
                    result.Add(signal);
            }
        }

        result.ForEach(s => s.ReceivedOnUtc = now);
        return result;
    }

    public override List<Signal> Parse(string data)
    {
        return Parse(null, null, data);
    }

    private abstract class RawValueToSignalConverterBase
    {
        public abstract Type ValueType { get; }

        public abstract Signal Convert(SignalSource source, string sender, string name, string value, int index, int position, string raw);
    }

    private class RawValueToSignalConverter<T> : RawValueToSignalConverterBase
    {
        public override Type ValueType => typeof(T);

        public override Signal Convert(SignalSource source, string sender, string name, string value, int index, int position, string raw)
        {
            // Null or empty values become "0" and the marker "N" becomes "-999" before conversion.
            // Any other non-integer text makes the type converter throw rather than return null.
            if (value == null) value = "0";
            if (string.IsNullOrEmpty(value))
            {
                value = "0";
            }
            else if (value == "N")
            {
                value = "-999";
            }
            var typedValue = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFrom(value);
            // The span is recorded as index and index+1, and the substituted text is stored as the
            // raw value.
            return new Signal<T>(source, sender, name, typedValue, index, index + 1, value);
        }
    }

    private class RawValueToDecimalSignalConverter : RawValueToSignalConverterBase
    {
        private readonly CultureInfo _culture;

        public RawValueToDecimalSignalConverter(CultureInfo culture)
        {
            Checks.ThrowIf(() => culture == null, new TypeInitializationException(typeof(RawValueToDecimalSignalConverter).FullName, new ArgumentNullException(nameof(culture))));

            _culture = culture;
        }

        public RawValueToDecimalSignalConverter(string cultureName)
        {
            Checks.ThrowIf(() => cultureName.IsNullOrWhiteSpace(), new TypeInitializationException(typeof(RawValueToDecimalSignalConverter).FullName, new ArgumentNullException(nameof(cultureName))));

            // An unknown culture name makes the CultureInfo constructor throw
            // CultureNotFoundException.
            _culture = new CultureInfo(cultureName);
        }

        public override Type ValueType => typeof(decimal);

        public override Signal Convert(SignalSource source, string sender, string name, string value, int index, int position, string raw)
        {
            // Same substitution as the integer converter: null or empty gives 0, and "N" gives
            // -999.
            if (value == null) value = "0";
            if (string.IsNullOrEmpty(value))
            {
                value = "0";
            }
            else if (value == "N")
            {
                value = "-999";
            }

            // NumberStyles.Float allows surrounding whitespace, a leading sign, a decimal point
            // and an exponent, but not thousands separators. So "21.5" gives 21.5 and "1e2" gives
            // 100, while "1,234.5" fails and the piece yields no signal.
            if (!decimal.TryParse(value, NumberStyles.Float, _culture.NumberFormat, out var typedValue))
                return null;

            return new Signal<decimal>(source, sender, name, typedValue, index, index + 1, value);
        }
    }
}
