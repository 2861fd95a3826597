/*
 * Configures config item reference rows: two enum properties are stored as integers, and a
 * non-unique lookup index is added.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lorvilio.NightWatch.Data.Entities;

namespace Lorvilio.NightWatch.Data.TypeConfigs;

internal class NwConfigItemRefEntityTypeConfig : IEntityTypeConfiguration<NwConfigItemRefEntity>
{
    public void Configure(EntityTypeBuilder<NwConfigItemRefEntity> builder)
    {
        // Stored as the enum's numeric value, so renumbering members changes the meaning of
        // existing rows.
        builder.Property(b => b.ItemType).HasConversion<int>();
        builder.Property(b => b.RefType).HasConversion<int>();

        // IsUnique(false) lets several rows share the same tenant, instance, item, version, type
        // and hierarchy code.
        builder.HasIndex(b => new
        {
            b.TenantId,
            b.InstanceId,
            b.ItemId,
            b.VersionNo,
            b.ItemType,
            b.RefHierarchyCode
            })
            .IsUnique(false);
    }
}
