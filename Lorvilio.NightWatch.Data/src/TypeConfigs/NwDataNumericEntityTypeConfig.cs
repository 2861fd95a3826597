using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lorvilio.NightWatch.Data.Entities;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.NightWatch.Data.TypeConfigs;

public class NwDataNumericEntityTypeConfig : IEntityTypeConfiguration<NwDataNumericEntity>
{
    public void Configure(EntityTypeBuilder<NwDataNumericEntity> builder)
    {
        builder.Property(b => b.IsManualEntry).HasDefaultValue(false);
        // The enum is stored as an int with None as the database default. Changing that
        // member's numeric value alters the meaning of existing rows.
        builder.Property(b => b.AggregationMethod).HasDefaultValue(NwReadingAggregations.None).HasConversion<int>();

        // Same non-unique lookup index as the other reading tables. Keep the column order, because
        // queries can only use a leading prefix of it.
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
