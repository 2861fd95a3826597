using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.ActorModel.Commons.Messages;

/// <summary>Tells a config loader to load the configuration.</summary>
public class LoadConfigMessage
{
}

/// <summary>Tells a config loader to check whether the configuration changed and reload it.</summary>
public class ReloadConfigMessage
{
}

/// <summary>Starts (or restarts) data collection with the given configuration.</summary>
public class StartDataCollectionMessage
{
    public StartDataCollectionMessage(DataCollectorConfig config, int? dataCollectIntervalOverrideInSeconds)
    {
        Config = config;
        DataCollectIntervalOverrideInSeconds = dataCollectIntervalOverrideInSeconds;
    }

    public DataCollectorConfig Config { get; }

    public int? DataCollectIntervalOverrideInSeconds { get; }
}

/// <summary>Creates the sink actors of the configuration.</summary>
public class StartSinksMessages
{
    public StartSinksMessages(DataCollectorConfig config)
    {
        Config = config;
    }

    public DataCollectorConfig Config { get; }
}

/// <summary>Creates the alert evaluators of the configuration.</summary>
public class StartAlertEvaluationMessage
{
    public StartAlertEvaluationMessage(DataCollectorConfig config)
    {
        Config = config;
    }

    public DataCollectorConfig Config { get; }
}

/// <summary>Creates the channel actors of the configuration.</summary>
public class CreateChannelsMessage
{
    public CreateChannelsMessage(DataCollectorConfig config)
    {
        Config = config;
    }

    public DataCollectorConfig Config { get; }
}

/// <summary>Asks a database sink to store the configuration; answered with NoopMessage.</summary>
public class PublishCollectorConfigToDatabaseMessage
{
    public PublishCollectorConfigToDatabaseMessage(DataCollectorConfig config)
    {
        Config = config;
    }

    public DataCollectorConfig Config { get; }
}

/// <summary>Asks the EasyThings sink to publish the configuration; answered with NoopMessage.</summary>
public class PublishCollectorConfigToEasyThingsMessage
{
    public PublishCollectorConfigToEasyThingsMessage(DataCollectorConfig config)
    {
        Config = config;
    }

    public DataCollectorConfig Config { get; }
}

/// <summary>Empty reply.</summary>
public class NoopMessage
{
}
