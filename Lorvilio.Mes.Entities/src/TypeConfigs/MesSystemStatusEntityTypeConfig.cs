/*
 * Adds one composite index to the system status rows.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Lorvilio.Mes.Entities.TypeConfigs;

public class MesSystemStatusEntityTypeConfig : IEntityTypeConfiguration<MesSystemStatusEntity>
{
    public void Configure(EntityTypeBuilder<MesSystemStatusEntity> builder)
    {
        // The tenant is the leading key, so time range lookups within one tenant can use this
        // index.
        builder.HasIndex(b => new { b.TenantId, b.StartedOnUtc, b.EndedOnUtc });
    }
}
