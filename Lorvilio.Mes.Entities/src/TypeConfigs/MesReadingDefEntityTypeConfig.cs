/*
 * Gives ExcludeFromOee a database default of false and adds one non-unique six-column index,
 * ordered from tenant to measurement unit, which suits queries filtering on the leading columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lorvilio.Mes.Entities.TypeConfigs;

public class MesReadingDefEntityTypeConfig : IEntityTypeConfiguration<MesReadingDefEntity>
{
    public void Configure(EntityTypeBuilder<MesReadingDefEntity> builder)
    {
        builder.Property(b => b.ExcludeFromOee).HasDefaultValue(false);
        builder.HasIndex(b => new
        {
            b.TenantId,
            b.InstanceId,
            b.DeviceUid,
            b.UnitUid,
            b.Uid,
            b.MeasurementUnit
        });
    }
}
