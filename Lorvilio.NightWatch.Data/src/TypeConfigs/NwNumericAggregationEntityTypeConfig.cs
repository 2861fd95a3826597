/*
 * Maps numeric aggregation rows for Entity Framework Core, with a non-unique index on tenant,
 * instance, time dimension and end time, so several rows may share one key.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lorvilio.NightWatch.Data.Entities.Aggregation;
using Lorvilio.NightWatch.Models;

namespace Lorvilio.NightWatch.Data.TypeConfigs;

public class NwNumericAggregationEntityTypeConfig : IEntityTypeConfiguration<NwNumericAggregation>
{
    public void Configure(EntityTypeBuilder<NwNumericAggregation> builder)
    {
        builder.Property(b => b.TimeDim).HasDefaultValue(NwReadingTimeDimensions.Hour).HasConversion<int>();
        //Indexes
        builder.HasIndex(b => new { b.TenantId, b.InstanceId, b.TimeDim, b.TimeEnd}).IsUnique(false);
    }
}
