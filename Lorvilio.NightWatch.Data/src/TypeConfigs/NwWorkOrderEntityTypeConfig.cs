/*
 * Maps work orders for Entity Framework Core, capping both external id columns at 50 characters
 * and indexing them with tenant, device and unit for non-unique lookups.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lorvilio.NightWatch.Data.Entities;

namespace Lorvilio.NightWatch.Data.TypeConfigs;

public class NwWorkOrderEntityTypeConfig : IEntityTypeConfiguration<NwWorkOrderEntity>
{
    public void Configure(EntityTypeBuilder<NwWorkOrderEntity> builder)
    {
        builder.Property(b => b.ExternalId).HasMaxLength(50);
        builder.Property(b => b.StockExternalId).HasMaxLength(50);
        builder.HasIndex(b => new { b.TenantId, b.DeviceUid, b.UnitUid, b.ExternalId, b.StockExternalId });
    }
}
