using System.Linq.Expressions;

// In System.Linq so that callers without a Commons import (DbMesWorkOrderDataStore) see it too.
namespace System.Linq;

public static class WhereIfExtensions
{
    public static IQueryable<T> WhereIf<T>(this IQueryable<T> query, bool condition, Expression<Func<T, bool>> predicate)
        => condition ? query.Where(predicate) : query;
}
