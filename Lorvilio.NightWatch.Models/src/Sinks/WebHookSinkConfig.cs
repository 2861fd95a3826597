/*
 * Configures a webhook sink that reports SinkTypes.WebHook and the "webhook_sink" type string. It
 * holds a BaseUrl, and its base is parameterized with WebHookSinkTopic.
 */
using Lorvilio.NightWatch.Commons;
using System.Text.Json.Serialization;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public class WebHookSinkConfig : NwSinkBaseWithTopics<WebHookSinkTopic>
    {
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public override SinkTypes SinkType => SinkTypes.WebHook;

        public override string type => "webhook_sink";
        public string BaseUrl { get; set; }
    }

    //Topic Path = EndPoint
    
}
