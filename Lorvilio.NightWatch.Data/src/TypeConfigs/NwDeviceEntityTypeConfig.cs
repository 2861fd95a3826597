/*
 * Configures device rows: the collector type enum is stored as an integer, and a non-unique index
 * is built over tenant, instance, device, version and external id.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lorvilio.NightWatch.Data.Entities;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.NightWatch.Data.TypeConfigs;

public class NwDeviceEntityTypeConfig : IEntityTypeConfiguration<NwDeviceEntity>
{
    public void Configure(EntityTypeBuilder<NwDeviceEntity> builder)
    {
        // Changing the numeric values of the enum members would change the meaning of collector
        // types already stored.
        builder.Property(b => b.DataCollectorType).HasConversion<int>();



        builder.HasIndex(b => new
        {
            b.TenantId,
            b.InstanceId,
            b.DeviceUid,
            b.VersionNo,
            b.ExternalId,
        });
    }
}
