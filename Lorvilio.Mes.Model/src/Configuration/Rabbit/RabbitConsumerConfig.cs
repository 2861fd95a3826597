/*
 * RabbitMQ consumer settings: a connection, an exchange name, a validity check, and per-tenant
 * queue and routing key names.
 */
using System.ComponentModel;
using Lorvilio.NightWatch.Models.Brokers;

namespace Lorvilio.Mes.Model.Configuration.Rabbit;

using System;

public class RabbitConsumerConfig
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public RabbitConnectionConfig Connection { get; set; } = new();

    public string ExchangeName { get; set; } = "trexmes";

    /// <summary>
    /// Requires a valid connection and an exchange name that is not null or empty.
    /// </summary>
    public bool IsValid() => (Connection?.IsValid() ?? false) && !string.IsNullOrEmpty(ExchangeName);

    /// <summary>
    /// The queue name and the routing key share the same per-tenant value.
    /// </summary>
    public string QueueName(Guid tenantId) => $"trexmes_{tenantId}_consumer";
    public string RoutingKey(Guid tenantId) => $"trexmes_{tenantId}_consumer";
}
