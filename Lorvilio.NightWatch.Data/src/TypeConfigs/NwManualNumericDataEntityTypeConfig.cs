/*
 * Maps manual numeric data for Entity Framework Core when the model is built, adding a non-unique
 * index on tenant, instance and reading definition.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lorvilio.NightWatch.Data.Entities;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.NightWatch.Data.TypeConfigs;

public class NwManualNumericDataEntityTypeConfig : IEntityTypeConfiguration<NwManualNumericData>
{
    public void Configure(EntityTypeBuilder<NwManualNumericData> builder)
    {
        // Stored as int, so renumbering the enum members would change what saved rows mean.
        builder.Property(b => b.AggregationMethod).HasDefaultValue(NwReadingAggregations.None).HasConversion<int>();
        builder.Property(b => b.CopiedFromPrevDays).HasDefaultValue(false);
        // Indexes
        builder.HasIndex(b => new { b.TenantId, b.InstanceId, b.ReadingDefinitionUid});
    }
}
