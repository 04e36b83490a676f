/*
 * Offers fluent wrappers over boolean logic, so conditions can be chained as method calls.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class BooleanHelpers
    {
        /// <summary>
        /// Both arguments are evaluated before the call, so unlike &amp;&amp; the second operand is
        /// never skipped.
        /// </summary>
        public static bool And(this bool value1, bool value2)
        {
            return value1 && value2;
        }

        public static bool Or(this bool value1, bool value2)
        {
            return value1 || value2;
        }

        public static bool Not<T>(this T parent, Func<T, bool> getter)
        {
            return !getter(parent);
        }

        public static bool IsFalse(this bool value)
        {
            return !value;
        }
    }
}
