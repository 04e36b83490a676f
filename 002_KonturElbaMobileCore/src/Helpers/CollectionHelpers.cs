using System;
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    /// <summary>
    /// Null-tolerant helpers for strings, sequences and dictionaries.
    /// </summary>
    public static class CollectionHelpers
    {
        /// <summary>
        /// Chunk size for SplitToArrays: an array of ids is queried with one parameter per id, and
        /// SQLite allows at most 999 parameters in one statement.
        /// </summary>
        private const int DefaultChunkSize = 500;

        /// <summary>
        /// True for null and ""; the same as StringHelpers.IsNotFilled.
        /// </summary>
        public static bool IsEmpty(this string s)
        {
            return s.IsNotFilled();
        }

        /// <summary>
        /// True for null and for a sequence without elements.
        /// </summary>
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }

        public static IEnumerable<T> EmptyIfNull<T>(this IEnumerable<T> source)
        {
            return source ?? Enumerable.Empty<T>();
        }

        /// <summary>
        /// True only when the sequence has exactly one element; with none or several, item is
        /// default.
        /// </summary>
        public static bool TrySingle<T>(this IEnumerable<T> source, out T item)
        {
            item = default(T);
            using (var enumerator = source.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                    return false;
                var first = enumerator.Current;
                if (enumerator.MoveNext())
                    return false;
                item = first;
                return true;
            }
        }

        /// <summary>
        /// TrySingle over the elements that match the predicate.
        /// </summary>
        public static bool TrySingle<T>(this IEnumerable<T> source, Func<T, bool> predicate, out T item)
        {
            return source.Where(predicate).TrySingle(out item);
        }

        /// <summary>
        /// TrySingle that also takes null as a sequence without elements.
        /// </summary>
        public static bool SafeTrySingle<T>(this IEnumerable<T> source, out T item)
        {
            if (source == null)
            {
                item = default(T);
                return false;
            }

            return source.TrySingle(out item);
        }

        public static bool TryFirst<T>(this IEnumerable<T> source, out T item)
        {
            foreach (var element in source)
            {
                item = element;
                return true;
            }

            item = default(T);
            return false;
        }

        /// <summary>
        /// The element at the index, or default when the list is null or the index is out of its
        /// range.
        /// </summary>
        public static T GetSafeOrDefault<T>(this IList<T> list, int index)
        {
            return list != null && index >= 0 && index < list.Count ? list[index] : default(T);
        }

        /// <summary>
        /// Splits the array into consecutive arrays of at most size elements, in order; an empty
        /// array gives none.
        /// </summary>
        public static IEnumerable<T[]> SplitToArrays<T>(this T[] source, int size = DefaultChunkSize)
        {
            if (size <= 0)
                throw new ArgumentOutOfRangeException(nameof(size), size, null);

            for (var start = 0; start < source.Length; start += size)
            {
                var chunk = new T[Math.Min(size, source.Length - start)];
                Array.Copy(source, start, chunk, 0, chunk.Length);
                yield return chunk;
            }
        }

        /// <summary>
        /// Builds an array whose element type is known only at run time, e.g. string[] from
        /// objects that are strings.
        /// </summary>
        public static Array CastToArrayOf(this IEnumerable<object> source, Type elementType)
        {
            var items = source.ToArray();
            var result = Array.CreateInstance(elementType, items.Length);
            for (var i = 0; i < items.Length; i++)
                result.SetValue(items[i], i);
            return result;
        }

        /// <summary>
        /// True when both hold the same keys with equal values, whatever the order; two nulls are
        /// equivalent, null and a dictionary are not.
        /// </summary>
        public static bool IsEquivalentTo<TKey, TValue>(this IDictionary<TKey, TValue> source, IDictionary<TKey, TValue> other)
        {
            if (source == null || other == null)
                return source == null && other == null;
            if (source.Count != other.Count)
                return false;

            var comparer = EqualityComparer<TValue>.Default;
            foreach (var pair in source)
            {
                if (!other.TryGetValue(pair.Key, out var otherValue) || !comparer.Equals(pair.Value, otherValue))
                    return false;
            }

            return true;
        }
    }
}
