/*
 * Adds a ForEach extension that runs the action on each item of any sequence, in the order the
 * sequence yields them.
 */
using System;
using System.Collections.Generic;

namespace ZenmeNia
{
    /// <summary>The framework's shorthands on collections.</summary>
    public static class CocoCollectionExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }
    }
}
