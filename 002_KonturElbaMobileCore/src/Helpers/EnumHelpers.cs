/*
 * Sequence and enum utilities. SplitBy and SplitBy2 lazily cut a sequence into consecutive groups,
 * and the enum helpers read members through Enum and reflection. TryParseEnum<T> checks the text
 * against member names or numeric values before it calls Enum.Parse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class EnumHelpers
    {
        /// <summary>
        /// Starts a new group before each element after the first for which the predicate holds;
        /// splitting [a, X, b] on X gives [a] and [X, b].
        /// </summary>
        public static IEnumerable<IEnumerable<T>> SplitBy<T>(this IEnumerable<T> source, Func<T, bool> splitPredicate)
        {
            return SplitBy2(source, (el, _) => splitPredicate(el));
        }

        public static IEnumerable<IEnumerable<T>> SplitBy2<T>(this IEnumerable<T> source, Func<T, int, bool> splitPredicate)
        {
            var enumerator = source.GetEnumerator();
            var buffer = new List<T>();

            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                // The predicate gets the element and the size of the current group, and is never
                // called for the first element. With count == 2 on 1..5 the groups are [1,2],
                // [3,4] and [5]; an empty source yields nothing.
                if (buffer.Count > 0 && splitPredicate(current, buffer.Count))
                {
                    yield return buffer;
                    // A fresh list is started here, so groups already yielded are not changed
                    // later.
                    buffer = new List<T> {current};
                }
                else
                {
                    buffer.Add(current);
                }
            }

            if (buffer.Count > 0)
                yield return buffer;
        }

        public static T[] GetAllValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().ToArray();
        }

        /// <summary>
        /// The name of the first member declared with this value. Where several members share a
        /// value, ToString may give any of them; a value no member has gives ToString.
        /// </summary>
        public static string GetFirstDeclaredName<T>(this T value)
            where T : struct
        {
            // For an enum, the public static fields are exactly its members, and ordering them by
            // metadata token follows declaration order.
            var field = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
                .OrderBy(x => x.MetadataToken)
                .FirstOrDefault(x => Equals(x.GetValue(null), value));
            return field != null ? field.Name : value.ToString();
        }

        public static bool TryParseEnum<T>(string s, out T value)
        {
            value = default(T);
            if (!TryParseEnum(s, typeof(T), out object parsedValue))
                return false;

            value = (T) parsedValue;
            return true;
        }

        private static bool TryParseEnum(string s, Type valueType, out object value)
        {
            value = null;

            var isMatchInNames = Enum.GetNames(valueType).Any(x => x.EqualsIgnoreCase(s));
            if (!isMatchInNames)
            {
                // A number passes only if it equals a defined value's decimal text, so "7" fails
                // when no member has the value 7.
                var isMatchInValues = Enum.GetValues(valueType).Cast<int>().Select(x => x.ToString()).Contains(s);
                if (!isMatchInValues)
                    return false;
            }

            try
            {
                value = Enum.Parse(valueType, s, true);
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
