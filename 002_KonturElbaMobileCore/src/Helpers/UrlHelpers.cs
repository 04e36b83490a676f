using System;
using System.Text.RegularExpressions;
using JetBrains.Annotations;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class UrlHelpers
    {                
        /// <summary>
        /// The scheme is optional and limited to http or https. No spaces are allowed, and a dot
        /// must be followed by enough chars to fill both the dotted group and the final group, so
        /// 'a.b' fails and 'a.bc' passes.
        /// </summary>
        private static readonly Regex urlValidationRegex = new Regex(@"^(?:http(s)?:\/\/)?[\w.-]+(?:\.[\w\.-]+)+[\w\-\._~:/?#[\]@!\$&'\(\)\*\+,;=.]+$", RegexOptions.CultureInvariant | RegexOptions.IgnoreCase);

        /// <summary>
        /// Проверяет корректность введённого URL.
        /// </summary>
        /// <param name="url">URL.</param>
        /// <returns>Результат проверки.</returns>
        public static bool IsValidUrl(this string url)
        {
            return !String.IsNullOrEmpty(url) && urlValidationRegex.IsMatch(url);
        }

        [NotNull]
        public static string CombineUrls([NotNull] string url1, [CanBeNull] string url2)
        {
            // A null or empty url2 returns url1 untouched. Otherwise, 'a/' + '/b' and 'a' + 'b'
            // both give 'a/b'. Only one leading slash is removed, so 'a' + '//b' gives 'a//b'.
            if (!String.IsNullOrEmpty(url2))
                return IncludeTrailingSlash(url1) + ExcludeLeadingSlash(url2);
            return url1;
        }

        private static string IncludeTrailingSlash(string source)
        {
            // A trailing backslash also counts as a separator and is kept as is.
            if (source != null
                && !source.EndsWith("/")
                && !source.EndsWith(@"\"))
                return source + @"/";
            return source;
        }

        private static string ExcludeLeadingSlash(string source)
        {
            if (source != null
                && (source.StartsWith("/")
                    || source.StartsWith(@"\")))
                return source.Substring(1);
            return source;
        }

        /// <summary>
        /// Если схема в URL отсутствует, добавляет http://
        /// </summary>  
        [NotNull]
        public static string AddUrlSchemeIfNeed(this string text)
        {
            if (!IsBrowsableUrlScheme(text))
                return "http://" + text;
            return text;
        }

        public static bool IsBrowsableUrlScheme(this string url)
        {
            return url.IsFilled()
                   && (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                       || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                       || url.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase)
                       || url.StartsWith("ftps://", StringComparison.OrdinalIgnoreCase));
        }
    }
}
