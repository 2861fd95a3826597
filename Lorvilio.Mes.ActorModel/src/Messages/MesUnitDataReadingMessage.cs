/*
 * Holds reading payloads for one tenant, instance, device and unit, and derives a combined unit
 * key from those four identifiers.
 */
using Lorvilio.NightWatch.Models;

namespace Lorvilio.Mes.ActorModel.Messages;

internal class MesUnitDataReadingMessage
{
    /// <summary>
    /// Only the constructor sets this, so it stays fixed after creation, while the other
    /// identifiers remain settable.
    /// </summary>
    public Guid TenantId { get; private set; }
    public Guid InstanceId { get; set; }

    public Guid DeviceUid { get; set; }
    public Guid UnitUid { get; set; }
    /// <summary>
    /// Built anew on each read, so it always reflects the current identifier values.
    /// </summary>
    public ReadingPayloadUnitKey UnitKey
    {
        get
        {
            return new ReadingPayloadUnitKey(TenantId, InstanceId, DeviceUid, UnitUid);
        }
    }
    /// <summary>
    /// Starts as an empty list rather than null.
    /// </summary>
    public List<ReadingPayload> Readings { get; set; } = new List<ReadingPayload>();
    public MesUnitDataReadingMessage(Guid tenantId, Guid instanceId)
    {
        TenantId = tenantId;
        InstanceId = instanceId;
    }
}
