/*
 * Adds one composite index to unit rows, keyed by tenant first.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lorvilio.Mes.Entities.TypeConfigs;

public class MesUnitEntityTypeConfig : IEntityTypeConfiguration<MesUnitEntity>
{
    public void Configure(EntityTypeBuilder<MesUnitEntity> builder)
    {
        // Without IsUnique the index is non-unique, so two rows with the same four values are
        // still accepted.
        builder.HasIndex(b => new { b.TenantId, b.InstanceId, b.DeviceUid, b.Uid });
    }
}
