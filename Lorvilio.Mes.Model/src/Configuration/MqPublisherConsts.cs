/*
 * Builds broker-specific names for MES notifications and lists the notification kinds. The
 * extension methods insert the tenant and instance ids into a topic (MQTT and Redis), or into a
 * queue name or routing key (RabbitMQ), each with that broker's separator. Any other broker type
 * throws NotImplementedException. QueueNames gives each kind as a queue suffix and Topics gives it
 * as a category/key pair. Topics.All is keyed by queue name, so one form can be looked up from the
 * other.
 */
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.Model.Configuration;

public static class MqPublisherConsts
{
    public static string TopicFor(this MqBrokerTypes type, Guid tenantId, Guid instanceId, string category, string key)
    {
        // For MQTT, category counter and key slice give
        // mes/{tenant}/{instance}/notify/counter/slice. Redis builds the same path joined by
        // colons. RabbitMQ throws here and uses QueueFor or RoutingKeyFor instead.
        string topic = type switch
        {
            MqBrokerTypes.Mqtt => $"mes/{tenantId}/{instanceId}/notify/{category}/{key}",
            MqBrokerTypes.Redis => $"mes:{tenantId}:{instanceId}:notify:{category}:{key}",
            _ => throw new NotImplementedException()
        };
        return topic;
    }

    public static string QueueFor(this MqBrokerTypes type, Guid tenantId, Guid instanceId, string queueName)
    {
        string queue = type switch
        {
            MqBrokerTypes.RabbitMQ => $"mes_{tenantId}_{instanceId}_notify_{queueName}",
            _ => throw new NotImplementedException()
        };
        return queue;
    }

    public static string RoutingKeyFor(this MqBrokerTypes type, Guid tenantId, Guid instanceId, string category, string key)
    {
        // Every pair in Topics.All gives the same text as QueueFor with its queue name. For
        // example, (counter, slice) gives ..._notify_counter_slice, matching the CounterSlice
        // queue.
        string routingKey = type switch
        {
            MqBrokerTypes.RabbitMQ => $"mes_{tenantId}_{instanceId}_notify_{category}_{key}",
            _ => throw new NotImplementedException()
        };
        return routingKey;
    }

    public static class QueueNames
    {
        public const string Alert = "alert_array";
        public const string AlertSignal = "alert_signal";
        public const string CounterSlice = "counter_slice";
        public const string Counter = "counter_signal";
        public const string StoppageSlice = "stoppage_slice";
        public const string Stoppage = "stoppage_signal";
        public const string WorkOrder = "workorder_signal";
        public const string TestProduction = "test_production_signal";

        /// <summary>
        /// Holds all eight queue names, exposed read-only through All.
        /// </summary>
        private static HashSet<string> _all =
            new()
            {
                Alert, AlertSignal, Counter, CounterSlice, StoppageSlice, Stoppage, WorkOrder,
                TestProduction
            };


        public static IEnumerable<string> All => _all;
    }

    public static class Topics
    {
        /// <summary>
        /// Each pair joined with an underscore equals its matching QueueNames value, for example
        /// (alert, array) and alert_array.
        /// </summary>
        public static (string category, string key) Alert = (category: "alert", key: "array");
        public static (string category, string key) AlertSignal = (category: "alert", key: "signal");
        public static (string category, string key) CounterSlice = (category: "counter", key: "slice");
        public static (string category, string key) CounterTopic = (category: "counter", key: "signal");
        public static (string category, string key) StoppageSlice = (category: "stoppage", key: "slice");
        public static (string category, string key) Stoppage = (category: "stoppage", key: "signal");
        public static (string category, string key) WorkOrder = (category: "workorder", key: "signal");
        public static (string category, string key) TestProduction = (category: "test_production", key: "signal");

        /// <summary>
        /// Static initializers run in textual order, so the tuple fields above are already set when
        /// this dictionary copies them. Moving it above them would store empty tuples.
        /// </summary>
        private static Dictionary<string, (string category, string key)> _all = new()
        {
            {QueueNames.Alert, Topics.Alert},
            {QueueNames.AlertSignal, Topics.AlertSignal},
            {QueueNames.CounterSlice, Topics.CounterSlice},
            {QueueNames.Counter, Topics.CounterTopic},
            {QueueNames.StoppageSlice, Topics.StoppageSlice},
            {QueueNames.Stoppage, Topics.Stoppage},
            {QueueNames.WorkOrder, Topics.WorkOrder},
            {QueueNames.TestProduction, Topics.TestProduction},
        };

        /// <summary>
        /// Each call returns a fresh dictionary, so callers can change it without touching the
        /// shared map.
        /// </summary>
        public static Dictionary<string, (string category, string key)> All => _all.Select(x => x)
            .ToDictionary(p => p.Key, p => p.Value);
    }
}
