/*
 * Checks that a trimmed string is exactly limit chars long and consists only of digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class ValidatorHelpers
    {    
        public static bool IsOnlyDigits(this string value, int limit)
        {
            // Null is treated as empty, so it passes only when limit is 0. char.IsDigit accepts
            // any Unicode decimal digit, not only 0–9.
            value = value.EmptyIfNull().Trim();
            return value.Length == limit && value.ToCharArray().AllThis(IsDigit);
        }

        private static bool IsDigit(char ch, int arg2)
        {
            return char.IsDigit(ch);
        }

        private static bool AllThis<T>(this IEnumerable<T> source, Func<T,int, bool> filter)
        {
            // True when no element fails the filter, so an empty sequence gives true.
            return !(source.Where((x, i) => !filter(x, i)).Any()); 
        }
    }
}
