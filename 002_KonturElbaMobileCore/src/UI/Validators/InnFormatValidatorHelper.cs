/*
 * Verifies the check digits of 12-digit and 10-digit INNs. Each check multiplies the digits by a
 * weight array through ScalarProduct, which stops at the shorter array. It then takes the sum
 * modulo 11 and then modulo 10 and compares the result with the check digit; subtracting 48 turns
 * a digit character into its value.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.UI.Validators
{
    public static class InnFormatValidatorHelper
    {
        public static bool IsValidIpInn(this string value)
        {
            // An all-zero number gives a zero sum that matches its zero check digits, so it is
            // rejected before the checksum.
            if (value == "000000000000")
                return false;
            if (!value.IsOnlyDigits(12))
                return false;
            var digits = GetDigits(value);
            int[] wIp1 = {7, 2, 4, 10, 3, 5, 9, 4, 6, 8};
            int[] wIp2 = {3, 7, 2, 4, 10, 3, 5, 9, 4, 6, 8};
            return (ScalarProduct(digits, wIp1) % 11 % 10 == value[10] - 48) &&
                   (ScalarProduct(digits, wIp2) % 11 % 10 == value[11] - 48);
        }

        public static bool IsValidUlInn(this string value)
        {
            if (value == "0000000000")
                return false;
            if (!value.IsOnlyDigits(10))
                return false;
            var digits = GetDigits(value);
            int[] wUl = {2, 4, 10, 3, 5, 9, 4, 6, 8};
            // Example: a weighted sum of 123 gives 123 % 11 = 2, so the tenth digit must be 2. A
            // remainder of 10 becomes 0.
            return ScalarProduct(digits, wUl)%11%10 == value[9] - 48;
        }

        private static int ScalarProduct(int[] a, int[] b)
        {
            var c = Math.Min(a.Length, b.Length);
            var sum = 0;
            for (var i = 0; i < c; i++)
                sum += a[i]*b[i];
            return sum;
        }

        private static int[] GetDigits(string value)
        {
            return value.ToCharArray().Select(ch => ch - 48).ToArray();
        }
    }
}
