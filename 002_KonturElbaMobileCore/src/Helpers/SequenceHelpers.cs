using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class SequenceHelpers
    {
        /// <summary>
        /// The sequence without the given item: every element equal to it is left out and the
        /// rest keep their order. Like Enumerable.Except, it also drops repeated elements.
        /// </summary>
        public static IEnumerable<T> Except<T>(this IEnumerable<T> source, T item)
        {
            return Enumerable.Except(source, new[] { item });
        }
    }
}
