/*
 * RabbitMQ publisher settings: a connection, plus optional exchange and queue sections.
 */
using System.ComponentModel;
using Lorvilio.NightWatch.Models.Brokers;

namespace Lorvilio.Mes.Model.Configuration.Rabbit;

public class RabbitPublisherConfig
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public RabbitConnectionConfig? Connection { get; set; } = new();

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public RabbitPublisherExchangeConfig? Exchange { get; set; }

    [TypeConverter(typeof(ExpandableObjectConverter))]
    public RabbitPublisherQueueConfig? Queue { get; set; }

    /// <summary>
    /// Only the connection is checked. Exchange and Queue have no default and can stay null.
    /// </summary>
    public bool IsValid() => Connection?.IsValid() ?? false;
}
