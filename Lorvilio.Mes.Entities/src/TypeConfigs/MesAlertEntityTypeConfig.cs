/*
 * Adds a non-unique composite index on TenantId, UnitUid and ReadingDefUid to the alert entity.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lorvilio.Mes.Entities.TypeConfigs;

public class MesAlertEntityTypeConfig : IEntityTypeConfiguration<MesAlertEntity>
{
    public void Configure(EntityTypeBuilder<MesAlertEntity> builder)
    {
        builder.HasIndex(b => new { b.TenantId, b.UnitUid, b.ReadingDefUid });
    }
}
