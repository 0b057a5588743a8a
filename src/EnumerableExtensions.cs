/*
 * Two helpers over any sequence: Enumerated lazily pairs each item with its zero-based position,
 * and Each runs an action on every item at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class EnumerableExtensions
{
    /// <summary>
    /// Each item with its index.
    /// </summary>
    public static IEnumerable<(int index, T item)> Enumerated<T>(this IEnumerable<T> source)
    {
        return source.Select((item, index) => (index, item));
    }

    public static void Each<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (var item in source)
        {
            action(item);
        }
    }
}
