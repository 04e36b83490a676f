/*
 * Compares floats and doubles against Epsilon, the smallest positive value of each type, so
 * IsEquals in effect holds only for equal values. A difference of exactly Epsilon, a NaN, or two
 * equal infinities (whose difference is NaN) makes both methods return false.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class FloatingPointNumbersHelpers
    {
        public static bool IsEquals(this float value, float toCompate)
        {
            return Math.Abs(value - toCompate) < float.Epsilon;
        }

        public static bool IsNotEquals(this float value, float toCompate)
        {
            return Math.Abs(value - toCompate) > float.Epsilon;
        }

        public static bool IsEquals(this double value, double toCompate)
        {
            return Math.Abs(value - toCompate) < double.Epsilon;
        }

        public static bool IsNotEquals(this double value, double toCompate)
        {
            return Math.Abs(value - toCompate) > double.Epsilon;
        }
    }
}
