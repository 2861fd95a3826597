/*
 * Fluent settings for stoppage rows, applied when the model is built: a database default for
 * ExcludeFromOee and two composite indexes.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lorvilio.Mes.Entities.TypeConfigs;

public class MesStoppageEntityTypeConfig : IEntityTypeConfiguration<MesStoppageEntity>
{
    public void Configure(EntityTypeBuilder<MesStoppageEntity> builder)
    {
        builder.Property(b => b.ExcludeFromOee).HasDefaultValue(false);
        builder.HasIndex(b => new { b.TenantId, b.UnitUid, b.ReadingDefUid });
        // Key order matters here: queries that filter on IsPlanned, or on IsPlanned and Priority,
        // can use this index.
        builder.HasIndex(b => new { b.IsPlanned, b.Priority, b.StartedOnUtc });
    }
}
