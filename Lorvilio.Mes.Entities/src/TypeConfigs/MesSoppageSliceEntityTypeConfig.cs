/*
 * Gives ExcludeFromOee a database default of false and adds two separate indexes: one by tenant,
 * unit and reading definition, and one by IsPlanned, Priority and StartedOnUtc.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lorvilio.Mes.Entities.TypeConfigs;

public class MesSoppageSliceEntityTypeConfig : IEntityTypeConfiguration<MesStoppageSliceEntity>
{
    public void Configure(EntityTypeBuilder<MesStoppageSliceEntity> builder)
    {
        builder.Property(b => b.ExcludeFromOee).HasDefaultValue(false);
        builder.HasIndex(b => new { b.TenantId, b.UnitUid, b.ReadingDefUid });
        builder.HasIndex(b => new { b.IsPlanned, b.Priority, b.StartedOnUtc});
    }
}
