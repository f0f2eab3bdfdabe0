using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.Utilities
{
    public static class CollectionUtility
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return !source.Any();
        }

        /// <summary>The items as a list; an empty list when there are none.</summary>
        public static List<T> ToListWithCheck<T>(this IEnumerable<T> source)
        {
            return source?.ToList() ?? new List<T>();
        }
    }
}
