/*
 * Adds a check that is true for a null sequence or one with no elements.
 */
using System.Collections.Generic;
using System.Linq;

namespace ScribeAssistEntitlementManagement.Extensions
{
    public static class IEnumerableExtension
    {
        public static bool IsNullOrEmpty<TSource>(this IEnumerable<TSource> source)
            => source == null || !source.Any();
    }
}
