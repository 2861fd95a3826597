using Lorvilio.NightWatch.Models.Events;

namespace Lorvilio.NightWatch.ActorModel.Commons.Messages;

/// <summary>Asks the data collector actor to read the given signals of a device (unit) now.</summary>
public class ReadDataFromDataCollectorRequest
{
    public Guid DeviceUid { get; set; }
    public Guid? UnitUid { get; set; }
    public List<string> SignalTypes { get; set; }
}

public class ReadDataFromDataCollectorResponse
{
    /// <summary>False when no collector runs or it cannot read on demand; the rest is then unset.</summary>
    public bool SupportOnDemandData { get; set; }
    public Guid TenantId { get; set; }
    public Guid InstanceId { get; set; }
    public Guid DeviceUid { get; set; }
    public Guid? UnitUid { get; set; }
    public List<DataReadingResult> Result { get; set; }
    public TimeSpan? TimeZoneOffset { get; set; }
}

public class DataCollectorActorStatusRequest
{
}

public class DataCollectorActorStatusResponse
{
    public DataCollectorActorStatuses Status { get; set; }
}

public enum DataCollectorActorStatuses
{
    Unknown,
    NotStarted,
    Active,
    Subscribed
}
