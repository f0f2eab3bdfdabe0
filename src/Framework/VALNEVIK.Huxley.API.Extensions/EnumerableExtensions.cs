/*
 * Returns true for a null sequence or one with no elements; Any starts enumerating the source.
 */
using System.Collections.Generic;
using System.Linq;

namespace VALNEVIK.Huxley.API.Extensions
{
    public static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}
