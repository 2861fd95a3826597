/*
 * Publisher exchange name and durability. It is valid when the name contains visible text.
 */
namespace Lorvilio.Mes.Model.Configuration.Rabbit;

public class RabbitPublisherExchangeConfig
{
    public string Name { get; set; } = "trexmes";
    public bool Durable { get; set; } = true;
    public bool IsValid() => !string.IsNullOrWhiteSpace(Name);
}
