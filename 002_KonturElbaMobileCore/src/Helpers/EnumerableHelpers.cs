using System;
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class EnumerableHelpers
    {
        /// <summary>
        /// Like Single, but the exception names what was looked for: the description is
        /// string.Format(format, args).
        /// </summary>
        public static T Single<T>(this IEnumerable<T> source, string format, params object[] args)
        {
            // Two elements are enough to tell one match from several.
            var items = source.Take(2).ToArray();
            if (items.Length == 1)
                return items[0];
            var found = items.Length == 0 ? "none" : "more than one";
            throw new InvalidOperationException($"Expected exactly one {string.Format(format, args)}, found {found}");
        }
    }
}
