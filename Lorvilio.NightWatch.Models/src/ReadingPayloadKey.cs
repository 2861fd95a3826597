/*
 * Two positional records with value equality that compares every listed member, so they can serve
 * as dictionary keys.
 */
using System;
namespace Lorvilio.NightWatch.Models
{
    public record ReadingPayloadKey(System.Guid tenantId, Guid instanceId, Guid DeviceUid, Guid UnitUid, Guid RedingDefUid, String MeasurementUnit, int Index);
    /// <summary>
    /// Coarser key that leaves out RedingDefUid, MeasurementUnit and Index.
    /// </summary>
    public record ReadingPayloadUnitKey(System.Guid TenantId, Guid instanceId, Guid DeviceUid, Guid UnitUid);
}
