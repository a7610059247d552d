// Stand-in for DevExpress.Mvvm.Native (not the maker's code): ForEach over any sequence.
using System;
using System.Collections.Generic;

namespace DevExpress.Mvvm.Native;

public static class EnumerableExtensions
{
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        ArgumentNullException.ThrowIfNull(action);
        foreach (T item in source)
            action(item);
    }
}
