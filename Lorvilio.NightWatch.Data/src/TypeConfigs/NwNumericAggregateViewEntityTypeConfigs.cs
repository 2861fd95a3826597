/*
 * Maps four keyless, read-only entity types onto database views of numeric aggregates, one each
 * for daily, weekly, monthly and yearly buckets. Each is left out of migrations, so the views must
 * already exist in the database before these sets are queried.
 */
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore;
using Lorvilio.NightWatch.Data.Entities.Aggregation;

namespace Lorvilio.NightWatch.Data.TypeConfigs;

internal class NumericAggregateViewDailyEntityTypeConfig : IEntityTypeConfiguration<NwNumericAggregateViewDaily>
{
    public void Configure(EntityTypeBuilder<NwNumericAggregateViewDaily> builder)
    {
        // Migrations neither create nor drop this object, so schema changes to the view must be
        // applied outside EF migrations.
        builder.Metadata.SetIsTableExcludedFromMigrations(true);
        builder.ToView("lorvilio_nightwatch_numeric_agg_daily");
        // A keyless type can be queried but is never tracked, and inserts, updates and deletes
        // through SaveChanges are not possible.
        builder.HasNoKey();
    }
}

/// <summary>
/// Same setup as the daily view, pointed at the weekly aggregate.
/// </summary>
internal class NumericAggregateViewWeeklyEntityTypeConfig : IEntityTypeConfiguration<NwNumericAggregateViewWeekly>
{
    public void Configure(EntityTypeBuilder<NwNumericAggregateViewWeekly> builder)
    {
        builder.Metadata.SetIsTableExcludedFromMigrations(true);
        builder.ToView("lorvilio_nightwatch_numeric_agg_weekly");
        builder.HasNoKey();
    }
}

/// <summary>
/// Same setup as the daily view, pointed at the monthly aggregate.
/// </summary>
internal class NumericAggregateViewMonthlyEntityTypeConfig : IEntityTypeConfiguration<NwNumericAggregateViewMonthly>
{
    public void Configure(EntityTypeBuilder<NwNumericAggregateViewMonthly> builder)
    {
        builder.Metadata.SetIsTableExcludedFromMigrations(true);
        builder.ToView("lorvilio_nightwatch_numeric_agg_monthly");
        builder.HasNoKey();
    }
}


/// <summary>
/// Same setup as the daily view, pointed at the yearly aggregate.
/// </summary>
internal class NumericAggregateViewYearlyEntityTypeConfig : IEntityTypeConfiguration<NwNumericAggregateViewYearly>
{
    public void Configure(EntityTypeBuilder<NwNumericAggregateViewYearly> builder)
    {
        builder.Metadata.SetIsTableExcludedFromMigrations(true);
        builder.ToView("lorvilio_nightwatch_numeric_agg_yearly");
        builder.HasNoKey();
    }
}
