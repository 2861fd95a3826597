/*
 * Sets a database default, two length limits and one six-column index for work order rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lorvilio.Mes.Entities.TypeConfigs;

public class MesWorkOrderEntityTypeConfig : IEntityTypeConfiguration<MesWorkOrderEntity>
{
    public void Configure(EntityTypeBuilder<MesWorkOrderEntity> builder)
    {
        builder.Property(b => b.DeviceUid).HasDefaultValue(Guid.Empty);
        // Without a length, SQL Server maps a string to nvarchar(max), which cannot be an index
        // key column, so these limits let both ids join the index below.
        builder.Property(b => b.ExternalId).HasMaxLength(50);
        builder.Property(b => b.StockExternalId).HasMaxLength(50);
        builder.HasIndex(b => new { b.TenantId, b.DeviceUid, b.UnitUid, b.ReadingDefUid, b.ExternalId, b.StockExternalId });
    }
}
