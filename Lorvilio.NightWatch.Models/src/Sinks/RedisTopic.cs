/*
 * A Redis publish topic that adds nothing to MqPubTopicBase.
 */
using Lorvilio.NightWatch.Commons;

namespace Lorvilio.NightWatch.Models.Sinks
{
    public sealed class RedisTopic : MqPubTopicBase
    {
    }
}
