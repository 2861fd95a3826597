/*
 * Stores DataCollectorType as an int column through a value conversion and adds a non-unique index
 * on TenantId, InstanceId and Uid for device lookups.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Lorvilio.NightWatch.Models.Configuration;

namespace Lorvilio.Mes.Entities.TypeConfigs;

public class MesDeviceEntityTypeConfig : IEntityTypeConfiguration<MesDeviceEntity>
{
    public void Configure(EntityTypeBuilder<MesDeviceEntity> builder)
    {
        builder.Property(b => b.DataCollectorType).HasConversion<int>();
        builder.HasIndex(b => new { b.TenantId, b.InstanceId, b.Uid });
    }
}
