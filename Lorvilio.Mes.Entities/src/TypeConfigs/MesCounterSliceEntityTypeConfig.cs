/*
 * Gives ExcludeFromOee a database default of false and adds a seven-column non-unique index
 * running from TenantId through Index, SignalType and MeasureUnit to SliceOn.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lorvilio.Mes.Entities.TypeConfigs;

public class MesCounterSliceEntityTypeConfig : IEntityTypeConfiguration<MesCounterSliceEntity>
{
    public void Configure(EntityTypeBuilder<MesCounterSliceEntity> builder)
    {
        builder.Property(b => b.ExcludeFromOee).HasDefaultValue(false);
        builder.HasIndex(b => new { b.TenantId, b.UnitUid, b.ReadingDefUid, b.Index, b.SignalType, b.MeasureUnit, b.SliceOn });
    }
}
