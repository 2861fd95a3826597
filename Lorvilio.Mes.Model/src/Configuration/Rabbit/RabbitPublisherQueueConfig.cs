/*
 * Queue durability (on by default) and an optional TTL, which stays null unless set.
 */
namespace Lorvilio.Mes.Model.Configuration.Rabbit;

public class RabbitPublisherQueueConfig
{
    public bool Durable { get; set; } = true;
    public int? TTL { get; set; } = null;
}
