/*
 * Feeds status lines to the IoBox card parsers and checks the signals they return. DCardLine
 * builds D card lines: with channels 8 its IN field is "00000101", and counter i is i * 10 with
 * cycle value i. The flat parsers give one IoCardSignal per bit or value, the Alt parsers one
 * Signal array per family. DatLog lines are checked for typed values by field position, "no value"
 * markers, unreadable fields and wrong field counts.
 */
using Lorvilio.NightWatch.IoBox;
using Lorvilio.NightWatch.IoBox.Dcas;
using Lorvilio.NightWatch.IoBox.Parsers;
using Xunit;

namespace Backend.Tests.IoBox
{
    // IoBox parsers on the status lines the IoBox cards answer with.
    public class IoCardParserTests
    {
        // D1: 8 inputs and 8 counters; D2: 12 of each and the HSC multiplier after the HSC_IN bits.
        private static string DCardLine(string id, int channels, string hscIn) =>
            $"ID={id}&VN=1.2&WM=FLT&INF_SPD=1&IN={new string('0', channels - 3)}101&INF={new string('0', channels)}&OUT=0010&" +
            string.Join("&", Enumerable.Range(1, channels).Select(i => $"CNT{i}={i * 10}&CYC{i}={i}")) +
            $"&HSC_MUL=2&HSC=-5&HSC_DIF=3&HSC_FLT=1&HSC_IN={hscIn}";

        /// <summary>
        /// All signals are cast to IoCardSignal, so the helper only fits flat parser output. A null
        /// index matches any index, and Single fails when there is no match or more than one.
        /// </summary>
        private static IoCardSignal One(List<Signal> signals, string name, int? index = null) =>
            signals.Cast<IoCardSignal>().Single(s => s.Name == name && (index == null || s.Index == index));

        [Fact]
        public void D_card_lines_give_one_signal_per_bit_and_value_or_one_array_per_family()
        {
            var d1 = new SignalParserIDCards().Parse(DCardLine("D1-1", 8, "010"));

            Assert.All(d1.Cast<IoCardSignal>(), s => Assert.Equal(IoCardTypes.D11, s.CardType));
            Assert.Equal(8, d1.Count(s => s.Name == "IN"));
            // The rightmost character is bit 0.
            Assert.Equal("1", One(d1, "IN", 0).Value);
            Assert.Equal("0", One(d1, "IN", 1).Value);
            // Bit 0 is the rightmost of the 8 IN characters, so its Position is 8.
            Assert.Equal(8, One(d1, "IN", 0).Position);
            var lastCounter = One(d1, "CNT", 7);
            // Raw is rebuilt from the zero-based index: the line's CNT8=80 comes back as CNT7=80.
            Assert.Equal(("80", "CNT7=80", IoCardSignalTypes.Integer), (lastCounter.Value, lastCounter.Raw, lastCounter.SignalType));
            Assert.Equal(("-5", IoCardSignalTypes.Status), (One(d1, "HSC").Value, One(d1, "HSC").SignalType));
            // The speed is one value, as on D2.
            Assert.Equal(("1", IoCardSignalTypes.Status), (One(d1, "INF_SPD").Value, One(d1, "INF_SPD").SignalType));
            Assert.Equal("1", new SignalParserIDCardsAlt().Parse(DCardLine("D1-1", 8, "010")).OfType<Signal<string>>().Single(s => s.Name == "INF_SPD").Value);

            // With 12 channels the IN field is "000000000101", and HSC_IN is "010-X4".
            var d2 = new SignalParserIDCardsAlt().Parse(DCardLine("D2-1", 12, "010-X4"));

            var inputs = d2.OfType<Signal<bool[]>>().Single(s => s.Name == "IN");
            Assert.Equal(12, inputs.Value.Length);
            // Array index 0 is the rightmost character, so indexes 0, 1 and 2 read 1, 0, 1.
            Assert.True(inputs.Value[0] && !inputs.Value[1] && inputs.Value[2]);
            // Index 11 is the twelfth counter, CNT12 = 12 * 10 = 120.
            Assert.Equal(120d, d2.OfType<Signal<double[]>>().Single(s => s.Name == "CNT").Value[11]);
            Assert.Equal("X4", d2.OfType<Signal<string>>().Single(s => s.Name == "HSC_IN_MULT_MODE").Value);
        }

        [Fact]
        public void Unknown_card_id_falls_back_and_foreign_text_is_refused()
        {
            // "D1-3" has no IoCardTypes member: the flat parser takes D1_1 (the same value as D11).
            var flat = new SignalParserIDCards().Parse(DCardLine("D1-3", 8, "010"));
            Assert.All(flat.Cast<IoCardSignal>(), s => Assert.Equal(IoCardTypes.D11, s.CardType));

            var parser = new SignalParserIDCardsAlt();
            // A line with only ID and VN is refused, and Parse then returns null rather than
            // throwing.
            Assert.False(parser.CanParse("ID=D1-1&VN=1.2"));
            Assert.Null(parser.Parse("ID=D1-1&VN=1.2"));
        }

        [Fact]
        public void M_card_lines_resolve_the_card_and_number_the_counters()
        {
            // Fields split on "|": card M2-4, four counters, two cycle values, eight input bits
            // and four output bits.
            const string line = "M2-4|100|200|300|400|5|6|00001111|0101";

            var flat = new SignalParserMCards().Parse(line);

            Assert.All(flat.Cast<IoCardSignal>(), s => Assert.Equal(IoCardTypes.M24, s.CardType));
            // Counter names start at 0 while Position starts at 1.
            var firstCounter = One(flat, "CNT", 0);
            Assert.Equal(("100", 1, "CNT0=100", IoCardSignalTypes.Integer),
                (firstCounter.Value, firstCounter.Position, firstCounter.Raw, firstCounter.SignalType));
            Assert.Equal(2, flat.Count(s => s.Name == "CYC"));
            // In "00001111" indexes 0 to 3 are the rightmost four ones, so index 3 reads "1" and
            // index 4 reads "0".
            Assert.Equal("1", One(flat, "IN", 3).Value);
            Assert.Equal("0", One(flat, "IN", 4).Value);

            var alt = new SignalParserMCardsAlt().Parse(line);

            Assert.Equal(new[] { 100d, 200, 300, 400 }, alt.OfType<Signal<double[]>>().Single(s => s.Name == "CNT").Value);
            // "0101" read from its rightmost character gives true, false, true, false.
            Assert.Equal(new[] { true, false, true, false }, alt.OfType<Signal<bool[]>>().Single(s => s.Name == "OUT").Value);
            Assert.All(alt, s => Assert.Equal(1, s.ValueRank));

            // The M5-2 line carries 16 input bits and resolves to IoCardTypes.M52.
            Assert.Equal(IoCardTypes.M52, new SignalParserMCards().Parse("M5-2|1|2|3|4|0000000000000001|0001").Cast<IoCardSignal>().First().CardType);
        }

        [Fact]
        public void DatLog_line_gives_typed_values_by_position()
        {
            var signals = new DatLogSignalParser().Parse("7|23.5|45.1|1013.2|30.0|25.5|1|1|0|40|10|80|20|1100|900|50|0|45|5");

            // The 19 pipe fields give 19 signals, each at its 1-based field position, so the
            // temperature sits at Position 2.
            Assert.Equal(19, signals.Count);
            var deviceId = Assert.IsType<Signal<int>>(signals[0]);
            Assert.Equal(("DeviceId", 7), (deviceId.Name, deviceId.Value));
            var temperature = Assert.IsType<Signal<decimal>>(signals[1]);
            Assert.Equal(("EnvironmentTemperature", 23.5m, 2), (temperature.Name, temperature.Value, temperature.Position));
            Assert.Equal(1, ((Signal<int>)signals.Single(s => s.Name == "IsChamberGateOpen")).Value);
        }

        [Fact]
        public void DatLog_marks_missing_values_drops_unreadable_ones_and_refuses_other_field_counts()
        {
            var parser = new DatLogSignalParser();

            var signals = parser.Parse("N|N|x|1013.2|30.0|25.5|1|1|0|40|10|80|20|1100|900|50|0|45|5");

            // "N" is the logger's "no value" and becomes -999; text that is no number is left out.
            Assert.Equal(-999, ((Signal<int>)signals.Single(s => s.Name == "DeviceId")).Value);
            Assert.Equal(-999m, ((Signal<decimal>)signals.Single(s => s.Name == "EnvironmentTemperature")).Value);
            Assert.DoesNotContain(signals, s => s.Name == "EnvironmentHumidity");
            // Of the 19 fields, only the unreadable "x" humidity is dropped, which leaves 18
            // signals.
            Assert.Equal(18, signals.Count);

            // A line with three fields is refused as a whole and Parse returns null.
            Assert.Null(parser.Parse("7|23.5|45.1"));
        }
    }
}
