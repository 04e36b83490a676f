/*
 * Extracts every substring of a string that Android's built-in web URL pattern matches, in order
 * of appearance, returning an empty array when none match.
 */
using System.Collections.Generic;
using Android.Runtime;
using Android.Util;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public static class AndroidStringHelpers
    {
        public static string[] GetUrls(this string str)
        {
            var list = new List<string>();
#pragma warning disable 618
            // Patterns.WebUrl is marked obsolete, so the warning is suppressed only around this
            // line.
            var urlMatcher = Patterns.WebUrl.Matcher(str);
#pragma warning restore 618

            while (urlMatcher.Find())
            {
                list.Add(urlMatcher.Group());
            }

            return list.ToArray();
        }
    }
}
