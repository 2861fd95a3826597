/*
 * Holds one request's URL, verb and raw payload, and hands the payload back either as the stored
 * string or deserialized from JSON into a type the caller picks.
 */
using Quanotra.Tools.Patty.Server.Interfaces;
using Newtonsoft.Json;

namespace Quanotra.Tools.Patty.Server.Communication
{
    internal class PattyRequest : IPattyRequest
    {
        public PattyRequest(string url, PattyVerbs verb, string payload)
        {
            this.Url = url;
            this.Verb = verb;
            this.Payload = payload;
        }

        public string Data()
        {
            return Payload;
        }

        /// <summary>
        /// Parses Payload again on each call; the result is not cached.
        /// </summary>
        public T Data<T>()
        {
            return JsonConvert.DeserializeObject<T>(this.Payload);
        }


        public string Url { get; }
        public PattyVerbs Verb { get; }
        public string Payload { get; }
    }
}
