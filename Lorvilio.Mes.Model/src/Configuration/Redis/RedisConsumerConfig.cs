/*
 * Redis consumer settings: a connection, a validity check that fails when the connection is null,
 * and a colon-separated per-tenant topic.
 */
using System.ComponentModel;
using Lorvilio.NightWatch.Models.Brokers;

namespace Lorvilio.Mes.Model.Configuration.Redis;

public class RedisConsumerConfig
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public RedisConnectionConfig? Connection { get; set; } = new();

    public bool IsValid() => Connection?.IsValid() ?? false;

    public string Topic(Guid tenantId) => $"trexmes:{tenantId}:consumer";
}
