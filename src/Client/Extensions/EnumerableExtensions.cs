/*
 * Turns a sequence into an endless one that starts again at the first item after yielding the
 * last.
 */
using System.Collections.Generic;

namespace Client.Extensions
{
    public static class EnumerableExtensions
    {
        public static IEnumerable<T> Cyclic<T>(this IEnumerable<T> @this)
        {
            // This never finishes on its own, so callers must stop pulling. An empty source loops
            // without ever yielding.
            while (true)
            {
                foreach (var item in @this)
                {
                    yield return item;
                }
            }
        }
    }
}
