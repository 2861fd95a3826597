/*
 * Gives unit rows one non-unique Entity Framework Core index over tenant, instance, unit id,
 * version and external id, the only mapping set here.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lorvilio.NightWatch.Data.Entities;

namespace Lorvilio.NightWatch.Data.TypeConfigs;

public class NwUnitEntityTypeConfig : IEntityTypeConfiguration<NwUnitEntity>
{
    public void Configure(EntityTypeBuilder<NwUnitEntity> builder)
    {
        builder.HasIndex(b => new { b.TenantId, b.InstanceId, b.UnitUid, b.VersionNo, b.ExternalId });
    }
}
