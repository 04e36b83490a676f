/*
 * Like FormatHelpers but accepts a comma or a dot as the separator; empty text fails, and null
 * throws from Regex.IsMatch.
 */
using System.Text.RegularExpressions;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public class IsDecimalStringHelper
    {
        private static readonly Regex decimalString = new Regex(@"^[0-9 \u00a0]+[\,.]?\d*$");

        public static bool IsDecimal(string str)
        {
            return decimalString.IsMatch(str);
        }
    }
}
