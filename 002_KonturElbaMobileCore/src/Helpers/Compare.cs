/*
 * Builds equality comparers from lambdas, either by comparing a projected property or by a
 * two-argument predicate; both are built on CustomEqualityComparer.
 */
using System;
using System.Collections.Generic;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class Compare
    {
        public static IEqualityComparer<TItem> By<TItem, TProperty>(Func<TItem, TProperty> propertyAccessor)
        {
            return new PropertyEqualityComparer<TItem, TProperty>(propertyAccessor);
        }

        public static IEqualityComparer<TItem> By<TItem>(Func<TItem, TItem, bool> comparer)
        {
            // Keeps the base hash, which is the same for every item, so hashed lookups decide
            // equality by calling the predicate.
            return new CustomEqualityComparer<TItem>(comparer);
        }

        private class PropertyEqualityComparer<TItem, TProperty> : CustomEqualityComparer<TItem>
        {
            private readonly Func<TItem, TProperty> propertyAccessor;

            /// <summary>
            /// Compares projections with static object.Equals, so two null projections are equal
            /// and the projected value needs no null check.
            /// </summary>
            public PropertyEqualityComparer(Func<TItem, TProperty> propertyAccessor) 
                : base((item1, item2) => Equals(propertyAccessor(item1), propertyAccessor(item2)))
            {
                this.propertyAccessor = propertyAccessor;
            }

            public override int GetHashCode(TItem obj)
            {
                var value = propertyAccessor(obj);

                // A default projection (null, or zero for value types) hashes to 0 instead of
                // calling GetHashCode on a possibly null value.
                if (Equals(value, default(TProperty)))
                {
                    return 0;
                }

                return value.GetHashCode();
            }
        }
    }
}
