using System;
using System.Collections.Generic;
using System.Linq;

namespace garsaNex.Core.Extensions
{
    public static class LinqExtensions
    {
        /// <summary>
        /// The given items as a sequence, in order.
        /// </summary>
        public static IEnumerable<T> Enumerate<T>(params T[] items)
        {
            return items.Enumerate();
        }

        /// <summary>
        /// The items of source as a plain lazy sequence, which does not expose the collection behind it.
        /// </summary>
        public static IEnumerable<T> Enumerate<T>(this IEnumerable<T> source)
        {
            foreach (var item in source)
                yield return item;
        }

        public static IEnumerable<T> SkipNull<T>(this IEnumerable<T> source)
        {
            return source.Where(item => item != null);
        }

        public static IEnumerable<T> WhereNot<T>(this IEnumerable<T> source, Func<T, bool> predicate)
        {
            return source.Where(item => !predicate(item));
        }

        /// <summary>
        /// Lazily runs action on each item as the sequence is enumerated, passing the item on.
        /// </summary>
        public static IEnumerable<T> ApplyForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
                yield return item;
            }
        }

        /// <summary>
        /// Enumerates source to its end, so that its lazy steps run.
        /// </summary>
        public static void ExecuteQuery<T>(this IEnumerable<T> source)
        {
            using (var enumerator = source.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    // Moving on is all: each step runs what the query does to its item.
                }
            }
        }
    }
}
