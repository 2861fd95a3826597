using StackExchange.Redis;

namespace Lorvilio.NightWatch.ActorModel.Support
{
    /// <summary>
    /// Pairs a literal channel with its message, so wildcard characters in the topic are sent as
    /// is.
    /// </summary>
    public class RedisMessage
    {
        /// <summary>
        /// Channel to publish message to
        /// </summary>
        public RedisChannel Channel { get; private set; }


        /// <summary>
        /// Message value
        /// </summary>
        public RedisValue Value { get; private set; }


        public RedisMessage(string topic, string value)
        {
            // Literal mode stops characters such as '*' in the topic from being read as a pattern.
            Channel = new RedisChannel(topic, RedisChannel.PatternMode.Literal);
            Value = new RedisValue(value);
        }
    }
}
