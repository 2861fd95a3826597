/*
 * Exercises each built-in MQ payload deserializer through the registry: NameValue,
 * NameValueTimestamp, IotBox and AdvantechWise_2410. Deserialize returns a list of named values
 * from one message, and DeserializeArray returns a list of such lists from an array. The tests
 * check names, values and timestamps, and how empty or unreadable input is handled.
 */
using Lorvilio.NightWatch.IoBox;
using Lorvilio.NightWatch.MqBrokerMessages;
using Xunit;

namespace Backend.Tests.MqBrokerMessages
{
    // The broker collectors' built-in payload formats, resolved through the registry as the broker consumers do.
    public class MqMessageDeserializerTests
    {
        /// <summary>
        /// A concrete config type that lets the tests pass IsTimestampUtc to the deserializer.
        /// </summary>
        private class Config : MqDataCollectorConfigBase { }

        private static MqMessageDeserializerBase Get(MqMessageDeserializerTypes type) => MqMessageDeserializerRegistry.GetDeseralizer(type);

        [Fact]
        public void NameValue_stamps_the_receive_time_and_keeps_a_batch_as_one_set()
        {
            var before = DateTimeOffset.UtcNow;
            // The payload has no timestamp, so the time is taken on receipt and must fall between
            // before and now.
            var single = Get(MqMessageDeserializerTypes.NameValue).Deserialize("{\"name\":\"Temp\",\"value\":21.5}").Single();

            Assert.Equal(("Temp", 21.5), (single.Name, (double)single.Value));
            Assert.InRange(single.TimestampUtc, before, DateTimeOffset.UtcNow);

            var batch = Get(MqMessageDeserializerTypes.NameValue).DeserializeArray("[{\"name\":\"a\",\"value\":1},{\"name\":\"b\",\"value\":\"x\"}]");
            // An array of two pairs gives one set holding both in order, and an empty array gives
            // null rather than an empty list.
            Assert.Equal(new[] { "a", "b" }, batch.Single().Select(r => r.Name));
            Assert.Null(Get(MqMessageDeserializerTypes.NameValue).DeserializeArray("[]"));
        }

        [Fact]
        public void NameValueTimestamp_reads_a_time_without_offset_as_utc_or_as_local_time()
        {
            const string json = "{\"name\":\"a\",\"value\":1,\"ts\":\"2024-01-02T03:04:05\"}";
            var deserializer = Get(MqMessageDeserializerTypes.NameValueTimestamp);

            // With IsTimestampUtc true, 03:04:05 is read as UTC unchanged.
            var asUtc = deserializer.Deserialize(json, new Config { IsTimestampUtc = true }).Single();
            Assert.Equal(new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.Zero), asUtc.TimestampUtc);
            Assert.Equal(TimeSpan.Zero, asUtc.TimestampUtc.Offset);

            // With false, the same text is read as the machine's local time and converted, yet
            // still returned with a zero offset, so only the instant moves by the local offset.
            var asLocal = deserializer.Deserialize(json, new Config { IsTimestampUtc = false }).Single();
            Assert.Equal(new DateTimeOffset(new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Local)), asLocal.TimestampUtc);
            Assert.Equal(TimeSpan.Zero, asLocal.TimestampUtc.Offset);

            // No config is passed here; the explicit offset applies, so 03:04:05 at +03:00 becomes
            // 00:04:05 UTC.
            var withOffset = deserializer.DeserializeArray("[{\"name\":\"a\",\"value\":1,\"ts\":\"2024-01-02T03:04:05+03:00\"}]").Single().Single();
            Assert.Equal(new DateTimeOffset(2024, 1, 2, 0, 4, 5, TimeSpan.Zero), withOffset.TimestampUtc);
        }

        [Fact]
        public void IotBox_names_values_by_port_and_skips_devices_without_card_data()
        {
            const string card = "{\"Port\":\"com3 \",\"Ip\":\"10.0.0.5\",\"CompanyId\":1,\"WorkstationId\":2,\"Data\":\"M2-4|100|200|300|400|5|6|00001111|0101\"}";

            var values = Get(MqMessageDeserializerTypes.IotBox).Deserialize(card);

            // The port "com3 " is trimmed and upper-cased to COM3, which prefixes the four value
            // names.
            Assert.Equal(new[] { "COM3.CNT", "COM3.CYC", "COM3.IN", "COM3.OUT" }, values.Select(v => v.Name).OrderBy(n => n));
            // The CNT value is a double array holding 100, 200, 300 and 400 taken from Data.
            Assert.Equal(new[] { 100d, 200, 300, 400 }, (double[])values.Single(v => v.Name == "COM3.CNT").Value);
            // The device's IP is carried in the extra tags.
            Assert.Contains("10.0.0.5", values[0].ExtraTags.ToString());

            var sets = Get(MqMessageDeserializerTypes.IotBox).DeserializeArray($"[{card},{{\"Port\":\"COM4\",\"Data\":\"\"}},{{\"Port\":\"COM5\",\"Data\":\"garbage\"}}]");
            // Of three devices only the one with readable card data gives a set, since empty and
            // unreadable Data are skipped; a single unreadable message gives null.
            Assert.Single(sets);
            Assert.Null(Get(MqMessageDeserializerTypes.IotBox).Deserialize("{\"Port\":\"COM5\",\"Data\":\"garbage\"}"));
        }

        [Fact]
        public void AdvantechWise_flattens_the_payload_and_takes_the_device_time()
        {
            const string message = "{\"payload\":{\"TempHumi\":{\"SenVal\":215,\"Status\":1},\"Accelerometer\":{\"X-Axis\":{\"Peakmg\":12}},\"Device\":{\"BatteryVolt\":3600,\"Time\":1700000000}}}";

            var values = Get(MqMessageDeserializerTypes.AdvantechWise_2410).Deserialize(message);

            // Nested objects are flattened by joining their names, with the '-' of X-Axis dropped,
            // and numbers come out as long.
            var byName = values.ToDictionary(v => v.Name, v => v.Value);
            Assert.Equal(215L, byName["TempHumiSenVal"]);
            Assert.Equal(12L, byName["AccelerometerXAxisPeakmg"]);
            Assert.Equal(3600L, byName["DeviceBatteryVolt"]);
            // Every value takes the device's own Time field, read as Unix seconds, instead of the
            // receive time.
            Assert.All(values, v => Assert.Equal(DateTimeOffset.FromUnixTimeSeconds(1700000000), v.TimestampUtc));

            var sets = Get(MqMessageDeserializerTypes.AdvantechWise_2410).DeserializeArray($"[{message},{message.Replace("1700000000", "1700000060")}]");
            // Each message in an array keeps its own device time, and the sets keep the array's
            // order.
            Assert.Equal(new[] { 1700000000L, 1700000060 }, sets.Select(s => s[0].TimestampUtc.ToUnixTimeSeconds()));
        }
    }
}
