namespace Lorvilio.Mes.Model.Stores;

/// <summary>
/// Start record, heartbeat and last heartbeat of a MES instance.
/// </summary>
public interface IMesSystemStatusDataStore
{
    Task PerformStartAsync(Guid tenantId, Guid instanceId);

    Task HeartbeatAsync(Guid tenantId, Guid instanceId);

    Task<DateTimeOffset?> GetLastHeartbeatAsync(Guid tenantId, Guid instanceId);
}
