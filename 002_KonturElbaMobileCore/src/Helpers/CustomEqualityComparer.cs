/*
 * Adapts a two-argument predicate to IEqualityComparer. The hash is the same for every item, so
 * hashed collections decide equality entirely through the predicate.
 */
using System;
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public class CustomEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> equalityDelegate;

        public CustomEqualityComparer(Func<T, T, bool> equalityDelegate)
        {
            this.equalityDelegate = equalityDelegate;
        }

        public bool Equals(T x, T y)
        {
            return equalityDelegate(x, y);
        }

        public virtual int GetHashCode(T obj)
        {
            return 0;
        }
    }
}
