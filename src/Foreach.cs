/*
 * Runs the action on each element straight away and returns the same sequence, so a chained call
 * enumerates it again.
 */
using System;
using System.Collections.Generic;

public static class Foreach
{
    public static IEnumerable<T> ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T element in source)
        {
            action(element);
        }
        return source;
    }
}
