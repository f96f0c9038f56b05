/*
 * Adds an eager ForEach that runs an action on every item of a sequence, in order.
 */
using System;
using System.Collections.Generic;

namespace garsaNex.Core.Extensions
{
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
                action(item);
        }
    }
}
