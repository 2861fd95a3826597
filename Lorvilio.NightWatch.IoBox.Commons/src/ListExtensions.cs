/*
 * Null-tolerant list helpers that return the list they were given so calls can be chained.
 */
using System.Collections.Generic;
using System.Linq;

namespace Lorvilio.NightWatch.IoBox.Commons
{
    public static class ListExtensions
    {
        public static IList<T> AddItem<T>(this IList<T> list, T item)
        {
            if (list != null)
            {
                list.Add(item);
            }

            return list;
        }

        public static List<T> AddItems<T>(this List<T> list, IEnumerable<T> items)
        {
            // Count() walks items once and AddRange walks it again, so a lazy sequence is
            // enumerated twice.
            if (items != null && items.Count() > 0)
            {
                list?.AddRange(items);
            }

            return list;
        }

        public static bool HasItems<T>(this List<T> list)
        {
            // For a null list, null > 0 is false, so null and empty both give false.
            return list?.Count > 0;
        }
    }
}
