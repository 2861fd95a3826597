/*
 * Redis publisher settings. It is valid only when a connection is set and that connection reports
 * itself valid.
 */
using System.ComponentModel;
using Lorvilio.NightWatch.Models.Brokers;

namespace Lorvilio.Mes.Model.Configuration.Redis;

public class RedisPublisherConfig
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public RedisConnectionConfig? Connection { get; set; } = new();

    public bool IsValid() => Connection?.IsValid() ?? false;
}
