/*
 * Configures Guid reading rows with a false database default for manual entry and a non-unique
 * index.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lorvilio.NightWatch.Data.Entities;

namespace Lorvilio.NightWatch.Data.TypeConfigs;

internal class NwDataGuidEntityTypeConfig : IEntityTypeConfiguration<NwDataGuidEntity>
{
    public void Configure(EntityTypeBuilder<NwDataGuidEntity> builder)
    {
        builder.Property(b => b.IsManualEntry).HasDefaultValue(false);

        // HasIndex without IsUnique allows duplicate key combinations, for example the same
        // reading stored twice under one version.
        builder.HasIndex(b => new
        {
            b.TenantId,
            b.InstanceId,
            b.ReadingDefinitionUid,
            b.VersionNo,
            b.ExternalId
        });
    }
}
