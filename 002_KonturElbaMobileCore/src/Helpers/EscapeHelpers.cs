/*
 * Thin wrappers over Uri.EscapeDataString and Uri.UnescapeDataString for percent-encoding URL
 * data; both throw ArgumentNullException on null.
 */
using System;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class Escape
    {
        public static string Url(string @string)
        {
            return Uri.EscapeDataString(@string);
        }
    }

    public static class Unescape
    {
        public static string Url(string @string)
        {
            return Uri.UnescapeDataString(@string);
        }
    }
}
