/*
 * Maps aggregation history rows for Entity Framework Core: the time dimension is an int column
 * defaulting to Hour, and a non-unique index leads with tenant and instance and ends with interval
 * start.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lorvilio.NightWatch.Data.Entities.Aggregation;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.NightWatch.Data.TypeConfigs;

public class NwNumericAggregationHistoryEntityTypeConfig : IEntityTypeConfiguration<NwNumericAggregationHistory>
{
    public void Configure(EntityTypeBuilder<NwNumericAggregationHistory> builder)
    {
        builder.Property(b => b.TimeDim).HasDefaultValue(NwReadingTimeDimensions.Hour).HasConversion<int>();
        // Indexes
        builder.HasIndex(b => new { b.TenantId, b.InstanceId, b.TimeDim, b.IntervalStart });
    }
}
