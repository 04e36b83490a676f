/*
 * Null or empty counts as valid. Otherwise the text must be digits, spaces or no-break spaces,
 * then at most one dot and more digits, so "1 000.50" passes but "1,5" does not.
 */
using System.Text.RegularExpressions;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class FormatHelpers
    {
        private static readonly Regex decimalString = new Regex(@"^[0-9 \u00a0]+\.?\d*$");

        public static bool IsValidDecimalString(string text)
        {
            return string.IsNullOrEmpty(text) || decimalString.IsMatch(text);
        }
    }
}
