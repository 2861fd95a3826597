/*
 * Binds a web-hook topic to a prepared HttpRequestMessage. PublishAsync later uses the topic to
 * set the message's URL and Authorization header.
 */
using System.Net.Http;
using Lorvilio.NightWatch.Commons;
using Lorvilio.NightWatch.Models.Sinks;


namespace Lorvilio.NightWatch.ActorModel.Support
{
    public class WebHookHttpRequest
    {
        public WebHookSinkTopic Topic { get; private set; }
        public HttpRequestMessage HttpMessage { get; private set; }


        /// <summary>
        /// Each argument goes through Asserts.AssertNullArgument, and its return value is what gets
        /// stored.
        /// </summary>
        public WebHookHttpRequest(WebHookSinkTopic topic, HttpRequestMessage message)
        {
            Topic = Asserts.AssertNullArgument(topic, nameof(topic));
            HttpMessage = Asserts.AssertNullArgument(message, nameof(message));
        }
    }
}
