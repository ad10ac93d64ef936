/*
 * Lazily yields each element of values, then value last; nothing runs until the result is
 * enumerated.
 */
using System.Collections.Generic;

namespace RalvoNor.Model.Libs
{
    internal static class MyLinq
    {
        internal static IEnumerable<T> Append<T>(this IEnumerable<T> values, T value)
        {
            foreach (var t in values)
            {
                yield return t;
            }

            yield return value;
        }
    }
}
