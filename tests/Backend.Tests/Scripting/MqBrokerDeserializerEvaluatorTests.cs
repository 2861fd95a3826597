/*
 * Tests MqBrokerDeserializerEvaluator, which compiles the C# deserializer class held in an MQTT
 * collector config and returns an instance of it. GetInstance looks at MessageDeserializerType:
 * for Class it compiles DeserializerClassSourceCode, and for NameValue it returns null even though
 * the source is present.
 */
using Lorvilio.NightWatch.Models.Brokers;
using Lorvilio.NightWatch.MqBrokerMessages;
using Lorvilio.NightWatch.Scripting;
using Xunit;

namespace Backend.Tests.Scripting
{
    // A user deserializer class compiled from the collector config's source code.
    [Collection("Scripting")]
    public class MqBrokerDeserializerEvaluatorTests
    {
        /// <summary>
        /// The compiled class names each reading "&lt;machine&gt;.&lt;property&gt;" from the
        /// message's values object, so {"machine":"M1","values":{"temp":21.5}} gives M1.temp =
        /// 21.5. DeserializeArray runs Deserialize on each element of a JSON array.
        /// </summary>
        private const string Source = @"
public class MachineDeserializer : MqCustomMessageDeserializerBase
{
    public override List<MqRawData> Deserialize(string json, MqDataCollectorConfigBase config = null)
    {
        var msg = JObject.Parse(json);
        return ((JObject)msg[""values""]).Properties()
            .Select(p => new MqRawData { Name = msg[""machine""] + ""."" + p.Name, Value = p.Value.ToObject<double>(), TimestampUtc = DateTimeOffset.UtcNow })
            .ToList();
    }

    public override List<MqRawData[]> DeserializeArray(string json, MqDataCollectorConfigBase config = null)
        => JArray.Parse(json).Select(m => Deserialize(m.ToString(), config).ToArray()).ToList();
}";

        [Fact]
        public void User_class_from_config_source_turns_a_message_into_readings()
        {
            var config = new MqttDataCollectorConfig { MessageDeserializerType = MqMessageDeserializerTypes.Class, DeserializerClassSourceCode = Source };
            using var evaluator = new MqBrokerDeserializerEvaluator();

            var deserializer = evaluator.GetInstance(config);
            var readings = deserializer.Deserialize("{\"machine\":\"M1\",\"values\":{\"temp\":21.5,\"count\":3}}", config);

            Assert.Equal(MqMessageDeserializerTypes.Class, deserializer.Type);
            // Readings follow the order of the JSON properties. The integer 3 is expected as 3d
            // because every value goes through ToObject<double>.
            Assert.Equal(new[] { ("M1.temp", 21.5), ("M1.count", 3d) }, readings.Select(r => (r.Name, (double)r.Value)));
        }

        [Fact]
        public void Only_the_class_type_compiles_its_source()
        {
            var config = new MqttDataCollectorConfig { MessageDeserializerType = MqMessageDeserializerTypes.NameValue, DeserializerClassSourceCode = Source };
            using var evaluator = new MqBrokerDeserializerEvaluator();

            Assert.Null(evaluator.GetInstance(config));
        }
    }
}
