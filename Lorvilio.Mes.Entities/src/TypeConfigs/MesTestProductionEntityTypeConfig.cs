/*
 * Adds one non-unique composite index on tenant, unit and index to test production rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lorvilio.Mes.Entities.TypeConfigs;

public class MesTestProductionEntityTypeConfig : IEntityTypeConfiguration<MesTestProductionEntity>
{
    public void Configure(EntityTypeBuilder<MesTestProductionEntity> builder)
    {
        // Queries that filter on TenantId alone, or on TenantId and UnitUid, can also use this
        // index.
        builder.HasIndex(b => new { b.TenantId, b.UnitUid, b.Index });
    }
}
