/*
 * Maps reading definitions for Entity Framework Core as the model is built: database defaults for
 * the flag, the aggregation method, and the multiplier, divisor and constant (one, one and zero);
 * extra properties as JSON text compared by content; and two lookup indexes.
 */
using System.Text.Json;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lorvilio.NightWatch.Data.Entities;
using Lorvilio.NightWatch.Models;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Data.TypeConfigs;

public class NwReadingDefEntityTypeConfig : IEntityTypeConfiguration<NwReadingDefEntity>
{
    public void Configure(EntityTypeBuilder<NwReadingDefEntity> builder)
    {
        builder.Property(b => b.ExcludeFromOee).HasDefaultValue(false);
        // Stored as int with a default of None, the same mapping as the AggregationMethod of
        // manual numeric data.
        builder.Property(b => b.AggregationMethod).HasDefaultValue(NwReadingAggregations.None).HasConversion<int>();
        builder.Property(b => b.Multiplier).HasDefaultValue(1);
        builder.Property(b => b.Divisor).HasDefaultValue(1);
        builder.Property(b => b.Constant).HasDefaultValue(0);
        // Extra props are kept as JSON text, and two values are equal when their JSON is.
        builder.Property(b => b.ExtraProps).HasConversion(v => JsonSerializer.Serialize(v, (JsonSerializerOptions)null), v => JsonSerializer.Deserialize<ReadingDefinitionExtraProps>(v, (JsonSerializerOptions)null),
            new ValueComparer<ReadingDefinitionExtraProps>((a, b) => JsonSerializer.Serialize(a, (JsonSerializerOptions)null) == JsonSerializer.Serialize(b, (JsonSerializerOptions)null), v => JsonSerializer.Serialize(v, (JsonSerializerOptions)null).GetHashCode()));
        // Indexes
        builder.HasIndex(b => new { b.TenantId, b.InstanceId, b.ReadingDefinitionUid, b.VersionNo, b.ExternalId });
        // Neither index is unique, so several rows may share a tenant, instance, definition and
        // version with the same external id or unit.
        builder.HasIndex(b => new { b.TenantId, b.InstanceId, b.ReadingDefinitionUid, b.VersionNo, b.MeasurementUnit });
    }
}
