using System.Collections;
using System.Collections.Generic;

namespace garsaNex.Core.Extensions
{
    public static class ListExtensions
    {
        /// <summary>
        /// Exchanges the places of two items of the list.
        /// </summary>
        public static void Swap<T>(this IList<T> list, T first, T second)
        {
            var firstIndex = list.IndexOf(first);
            var secondIndex = list.IndexOf(second);
            list[firstIndex] = second;
            list[secondIndex] = first;
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }

        /// <summary>
        /// For the non-generic lists, such as the UI element and item collections.
        /// </summary>
        public static void AddRange(this IList list, IEnumerable items)
        {
            foreach (var item in items)
                list.Add(item);
        }
    }
}
