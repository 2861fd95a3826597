/*
 * Gives ExcludeFromOee a database default of false and indexes counter status rows by TenantId,
 * UnitUid, ReadingDefUid and Index, in that order.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lorvilio.Mes.Entities.TypeConfigs;

public class MesCounterStatusEntityTypeConfig : IEntityTypeConfiguration<MesCounterStatusEntity>
{
    public void Configure(EntityTypeBuilder<MesCounterStatusEntity> builder)
    {
        builder.Property(b => b.ExcludeFromOee).HasDefaultValue(false);
        builder.HasIndex(b => new { b.TenantId, b.UnitUid, b.ReadingDefUid, b.Index });
    }
}
