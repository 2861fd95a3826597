/*
 * Converts sensor-device JSON into MqRawData readings. One message or an array of messages is read
 * into AdvantechWiseMessage objects, and each Payload tree (temperature/humidity, accelerometer
 * and device sections) is flattened into name/value entries. Each entry becomes one reading. Its
 * timestamp is the payload's DeviceTime, taken as Unix seconds when it parses as an integer, and
 * NwTimeService.UtcNow otherwise.
 */
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.TimeService;

using Newtonsoft.Json;


namespace Lorvilio.NightWatch.MqBrokerMessages.Deserializers;

public class MqAdvantechWiseMessageDeserializer : MqMessageDeserializerBase
{
    public override MqMessageDeserializerTypes Type => MqMessageDeserializerTypes.AdvantechWise_2410;


    public override List<MqRawData> Deserialize(string json, MqDataCollectorConfigBase config = null)
    {
        // Blank or whitespace input returns null, not an empty list, so callers must check for
        // null.
        if (String.IsNullOrWhiteSpace(json)) { return null; }

        var message = JsonConvert.DeserializeObject<AdvantechWiseMessage>(json);

        // Only the payload is flattened, and the result must hold a DeviceTime key because the
        // next line indexes it directly.
        var dict = message.Payload.Flatten(typeof(Payload), "", "");
        // DeviceTime is read as whole Unix seconds, so the text "90" gives the epoch plus ninety
        // seconds. Text that is not an integer leaves hasTimeStamp false.
        bool hasTimeStamp = Int64.TryParse(dict["DeviceTime"].ToString(), out var timestamp);

        // Every flattened entry becomes one reading, DeviceTime included. With a device time all
        // entries share it; without one, the clock is read once per entry.
        var returnValue = dict.Select(kvp => new MqRawData()
        {
            Name = kvp.Key,
            Value = kvp.Value,
            TimestampUtc = hasTimeStamp ? DateTimeOffset.FromUnixTimeSeconds(timestamp) : NwTimeService.UtcNow
        }).ToList();
        return returnValue;
    }

    public override List<MqRawData[]> DeserializeArray(string json, MqDataCollectorConfigBase config = null)
    {
        if (String.IsNullOrWhiteSpace(json))
        {
            return null;
        }
        // The clock is read once here, so every message in the array that lacks a usable
        // DeviceTime gets the same fallback time.
        var systemUtcNow = NwTimeService.UtcNow;

        var messages = JsonConvert.DeserializeObject<AdvantechWiseMessage[]>(json);

        // Each message is flattened on its own and input order is kept, so the result holds one
        // reading array per message.
        var values = messages.Select(adtWiseMessage =>
        {
            return adtWiseMessage.Payload.Flatten(typeof(Payload), "", "");
        }).ToList();

        return values.Select(fr =>
            {
                // DeviceTime is parsed from this message's own entries, so messages in one batch
                // can carry different timestamps.
                return fr.Select(kvp => new MqRawData()
                {
                    Name = kvp.Key,
                    Value = kvp.Value,
                    TimestampUtc = Int64.TryParse(fr["DeviceTime"].ToString(), out var deviceTimestamp) ? DateTimeOffset.FromUnixTimeSeconds(deviceTimestamp) : systemUtcNow,
                }).ToArray();
            }).ToList();
    }


    /// <summary>
    /// Only the payload key of the root object is mapped; Newtonsoft ignores any other top-level
    /// keys by default.
    /// </summary>
    public class AdvantechWiseMessage
    {
        [JsonProperty("payload")]
        public Payload Payload { get; set; }
    }

    public class Payload
    {
        [JsonProperty("TempHumi")]
        public AdvTempHumi TempHumi { get; set; }
    
        [JsonProperty("Accelerometer")]
        public AdvAccelerometer Accelerometer { get; set; }
    
        [JsonProperty("Device")]
        public AdvDevice Device { get; set; }
    }
    
    public class AdvAccelerometer
    {
        /// <summary>
        /// The axis keys contain hyphens, so JsonProperty maps them onto valid C# property names.
        /// </summary>
        [JsonProperty("X-Axis")]
        public AdvAxis XAxis { get; set; }
    
        [JsonProperty("Y-Axis")]
        public AdvAxis YAxis { get; set; }
    
        [JsonProperty("Z-Axis")]
        public AdvAxis ZAxis { get; set; }
    
        [JsonProperty("LogIndex")]
        public long LogIndex { get; set; }
    
        [JsonProperty("Timestamp")]
        public long Timestamp { get; set; }
    }
    
    public class AdvAxis
    {
        [JsonProperty("SenEvent")]
        public long SenEvent { get; set; }
    
        [JsonProperty("OAVelocity")]
        public long OaVelocity { get; set; }
    
        [JsonProperty("Peakmg")]
        public long Peakmg { get; set; }
    
        [JsonProperty("RMSmg")]
        public long RmSmg { get; set; }
    
        [JsonProperty("Kurtosis")]
        public long Kurtosis { get; set; }
    
        [JsonProperty("CrestFactor")]
        public long CrestFactor { get; set; }
    
        [JsonProperty("Skewness")]
        public long Skewness { get; set; }
    
        [JsonProperty("Deviation")]
        public long Deviation { get; set; }
    
        [JsonProperty("Peak-to-Peak_Displacement")]
        public long PeakToPeakDisplacement { get; set; }
    }
    
    public class AdvDevice
    {
        [JsonProperty("Events")]
        public long Events { get; set; }
    
        [JsonProperty("PowerSrc")]
        public long PowerSrc { get; set; }
    
        [JsonProperty("BatteryVolt")]
        public long BatteryVolt { get; set; }
    
        [JsonProperty("Time")]
        public long Time { get; set; }
    }
    
    public class AdvTempHumi
    {
        [JsonProperty("Range")]
        public long Range { get; set; }
    
        [JsonProperty("Status")]
        public long Status { get; set; }
    
        [JsonProperty("Event")]
        public long Event { get; set; }
    
        [JsonProperty("SenVal")]
        public long SenVal { get; set; }
    }
}
