namespace Lorvilio.NightWatch.Models.Sinks
{
    /// <summary>
    /// Sink types; each maps to one config class in <see cref="SinkFactory"/>.
    /// </summary>
    public enum SinkTypes
    {
        MQTT = 10,
        RabbitMQ = 20,
        Redis = 30,
        Database = 40,
        DcasEnergy = 50,
        WebHook = 60,
        OpcUa = 70,
        DcasPanel = 80,
        Influx2 = 90,
        EasyThingsData = 100,
        ReThinkDb = 110,
        Kafka = 120,
        MongoDb = 130,
        TimeStreamDb = 140,
        AzureServiceBus = 150,
    }
}
