/*
 * Extension helpers for casting without exceptions, mutating only when the object is not null, and
 * giving a non-generic enumerator a type.
 */
namespace Kontur.Elba.Mobile.Core.Helpers
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    public static class OtherHelpers
    {
        /// <summary>
        /// Returns null both when obj is null and when it is not a TNew.
        /// </summary>
        public static TNew AsTypeOrDefault<TNew>(this object obj)
            where TNew : class
        {
            return obj as TNew;
        }

        /// <summary>
        /// Does nothing when obj or mutator is null, and always returns obj so calls can be
        /// chained.
        /// </summary>
        public static T MutateIfCan<T>(this T obj, Action<T> mutator)
            where T : class
        {
            if (obj != null && mutator != null)
            {
                mutator(obj);
            }

            return obj;
        }
        
        /// <summary>
        /// Lazy: MoveNext runs only as the result is enumerated, and it consumes the given
        /// enumerator. An element that cannot be cast to T throws InvalidCastException.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this IEnumerator enumerator)
        {
            while (enumerator.MoveNext())
            {
                yield return (T)enumerator.Current;
            }
        }
    }
}
