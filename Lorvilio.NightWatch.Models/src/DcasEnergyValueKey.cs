/*
 * Value-equality key that identifies a device and unit by ids and external ids.
 */
using System;

using Shouldly;

namespace Lorvilio.NightWatch.Models
{
    public record DcasEnergyValueKey(Guid DeviceUid, string DeviceExternalId, Guid UnitUid, string UnitExternalId)
    {
    }

}
