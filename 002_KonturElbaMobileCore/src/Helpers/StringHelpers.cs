/*
 * General string utilities for UI text: truncation and trimming, handling of ordinary,
 * non-breaking and thin spaces, Russian plural forms, and joining with commas and 'и'. They also
 * cover word search, link extraction from plain text or HTML anchors, file-extension checks and
 * lenient int parsing. Most members are independent extension methods, and the compiled regexes
 * are shared static fields. TrimSpaces builds on EmptyIfNull, RemoveNonBreakSpaces and TrimSafe.
 * SearchSpaces uses TrimSpaces and OriginalIndex to map a match found in space-stripped text back
 * onto the displayed text.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JetBrains.Annotations;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class StringHelpers
    {
        public const string BulletPoint = "•";
        
        /// <summary>
        /// НЕРАЗРЫВНЫЙ ПРОБЕЛ
        /// </summary>
        public const string UTFNbsp = "\u00A0";

        /// <summary>
        /// ТОНКИЙ ПРОБЕЛ
        /// </summary>
        public const string UTFThinsp = "\u2009";
        
        /// <summary>
        /// Null or empty strings and strings already within size come back unchanged, e.g. 'abcdef'
        /// with size 3 gives 'abc'.
        /// </summary>
        public static string Truncate(this string value, int size)
        {
            if (!IsFilled(value) || value.Length <= size)
            {
                return value;
            }

            return value.Substring(0, size);
        }

        public static string ReplaceSpacesWithNbsp(this string str)
        {
            return str?.Replace(" ", UTFNbsp);
        }

        public static string CreateSeparatedString(string separator, params string[] input)
        {
            // Null and empty entries are dropped before joining, so no doubled separators appear:
            // ('; ', 'a', '', 'b') gives 'a; b'.
            return string.Join(separator, input != null ? input.Where(s => !string.IsNullOrEmpty(s)) : null);
        }

        /// <summary>
        /// Empty entries are removed first, then the rest is joined Russian style: ('a','b','c')
        /// gives 'a, b и c', ('a','','b') gives 'a и b', and all-empty input gives an empty string.
        /// </summary>
        public static string SeparateWithCommasAndConjunction(params string[] input)
        {
            input = input.Where(p => !string.IsNullOrEmpty(p)).ToArray();
            switch (input.Length)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return input.First();
                case 2:
                    return $"{input.First()} и {input.Last()}";
                default:
                    return $"{string.Join(", ", input.Take(input.Length - 1))} и {input.Last()}";
            }
        }

        /// <summary>
        /// Every space-separated word of search must occur somewhere in the sources joined by
        /// spaces, as a case-insensitive substring; words may come from different sources. For
        /// example, 'ив пет' is found in ('Иванов', 'Петр'). Double spaces yield empty words, which
        /// always match.
        /// </summary>
        public static bool FoundInAny(this string search, params string[] searchSource)
        {
            if (searchSource == null || string.IsNullOrEmpty(search))
            {
                return false;
            }

            var searchSourceString = string.Join(" ", searchSource);

            return search.Split(' ').All(a => searchSourceString.IndexOf(a, StringComparison.OrdinalIgnoreCase) >= 0);
        }

        /// <summary>
        /// Turns &lt;br&gt; into newlines, then replaces each &lt;a ...&gt;text&lt;/a&gt; with its
        /// inner text. For each anchor it records the href target together with the inner text's
        /// start and length in the rewritten text. Null input gives null for both results. Text
        /// with neither '&lt;a' nor 'href' gives an empty list.
        /// </summary>
        [CanBeNull]
        public static List<HyperlinkLabelLink> GetLinksFromHtml(string text, [CanBeNull]out string newText)
        {
            if (text == null)
            {
                newText = null;
                return null;
            }

            text = text.Replace("<br>", "\n");

            if (!text.Contains("<a") && !text.Contains("href"))
            {
                newText = text;
                return new List<HyperlinkLabelLink>(0);
            }

            var links = new List<HyperlinkLabelLink>();

            var matches = AHyperlinkRegex.Matches(text);

            // Tags are handled in match order and the text is rewritten after each one, so every
            // recorded index already reflects the shorter text left by earlier replacements.
            for (var i = 0; i < matches.Count; i++)
            {
                var atag = matches[i].Groups[0].Value;
                var hrefMatch = AHrefHyperlinkRegex.Match(matches[i].Groups[1].Value);
                // The href may be quoted (group 1) or bare (group 2): href='x' and href=x both
                // give x.
                var link = hrefMatch.Groups[1].Success ? hrefMatch.Groups[1].Value : hrefMatch.Groups[2].Value;
                var linkText = matches[i].Groups[2].Value;

                // Replace removes every copy of an identical tag at once, so a later duplicate is
                // not found here and adds no second link.
                var index = text.IndexOf(atag);
                if (index > -1)
                {
                    links.Add(new HyperlinkLabelLink(link, index, linkText.Length));
                    text = text.Replace(atag, linkText);
                }
            }

            newText = text;

            return links;
        }

        /// <summary>
        /// Finds bare URLs in plain text. The Contains check only skips the regex when no
        /// scheme-like word appears; 'www' alone passes the check, but the regex still needs a
        /// scheme. Start is the first IndexOf of the URL, so a repeated URL gets the same start
        /// each time.
        /// </summary>
        [CanBeNull]
        public static List<HyperlinkLabelLink> GetLinks(string text)
        {
            if (text == null)
            {
                return null;
            }

            if (!text.Contains("http") && !text.Contains("ftp") && !text.Contains("www"))
            {
                return new List<HyperlinkLabelLink>(0);
            }

            return HyperlinkRegex.Matches(text)
                                 .Cast<Match>()
                                 .Select(m => m.Groups[0].Value)
                                 .Select(v => new {Value = v, Start = text.IndexOf(v)})
                                 .Where(x => x.Start > -1)
                                 .Select(x => new HyperlinkLabelLink(x.Value, x.Start, x.Value.Length))
                                 .ToList();
        }

        private static readonly Regex removeWhiteSpaceRegex = new Regex(@"\s+");
        /// <summary>
        /// Deletes every whitespace run, not only the ends, and then non-breaking spaces: ' 12 345
        /// ' gives '12345', and null gives ''.
        /// </summary>
        public static string TrimSpaces(this string name)
        {
            return TrimSafe(removeWhiteSpaceRegex.Replace(EmptyIfNull(name), "").RemoveNonBreakSpaces());
        }

        private static readonly Regex HyperlinkRegex = new Regex(@"((http|ftp|https):\/\/[\w\-_]+(\.[\w\-_]+)+([\w\-\.,@?^=%&amp;:/~\+#]*[\w\-\@?^=%&amp;/~\+#])?)", RegexOptions.IgnoreCase);
        /// <summary>
        /// Group 1 holds the tag's attributes and group 2 its inner text. Since '.' does not match
        /// newlines, an anchor whose text contained &lt;br&gt; is not matched.
        /// </summary>
        private static readonly Regex AHyperlinkRegex = new Regex(@"(?i)<a([^>]+)>(.+?)</a>", RegexOptions.IgnoreCase);
        private static readonly Regex AHrefHyperlinkRegex = new Regex(@"href\s*=\s*(?:[""']([^""']*)[""']|(\S+))", RegexOptions.IgnoreCase);

        /// <summary>
        /// Two-form variant: the 2–4 form and the 5+ form share one string.
        /// </summary>
        public static string Plural(this decimal number, string form1, string form2_and_5)
        {
            return Plural(number, form1, form2_and_5, form2_and_5);
        }

        public static string Plural(this int number, string form1, string form2, string form5)
        {
            return Plural((decimal)number, form1, form2, form5);
        }

        /// <summary>
        /// Trims the value; null, empty and all-whitespace input all become null.
        /// </summary>
        public static string TrimTextField(this string originalValue)
        {
            var trimmedEmail = TrimSafe(originalValue);
            if ("".Equals(trimmedEmail))
            {
                trimmedEmail = null;
            }

            return trimmedEmail;
        }

        /// <summary>
        /// Only the first char is lowered, using invariant rules; empty strings and strings already
        /// starting lowercase are returned as is.
        /// </summary>
        public static string Decapitalize(this string s)
        {
            if (string.IsNullOrEmpty(s) || char.IsLower(s[0]))
            {
                return s;
            }

            var chars = s.ToCharArray();
            chars[0] = char.ToLowerInvariant(chars[0]);
            return new string(chars);
        }

        [CanBeNull]
        public static string RemoveQuotes(this string text)
        {
            if (text.IsNotFilled())
            {
                return text;
            }

            // Each straight or guillemet quote becomes a space rather than being deleted, so
            // '«Заказ»' gives ' Заказ '.
            return text.Replace("'", " ").Replace("\"", " ").Replace("«", " ").Replace("»", " ");
        }

        /// <summary>
        /// Applies the Russian plural rule to the absolute value. A last digit of 1 (except 11)
        /// gives form1; a last digit of 2–4 (except 12–14) gives form2; anything else gives form5.
        /// So 21 → form1, 23 → form2, 112 → form5, and 1.5 → form5 because 1.5 % 10 is 1.5.
        /// </summary>
        public static string Plural(this decimal number, string form1, string form2, string form5)
        {
            number = Math.Abs(number);
            if (number % 10 == 1 && number % 100 != 11)
            {
                return form1;
            }

            if (number % 10 >= 2 && number % 10 <= 4 && (number % 100 < 10 || number % 100 >= 20))
            {
                return form2;
            }

            return form5;
        }

        public static string JoinStrings<T>(this IEnumerable<T> source, string separator)
        {
            // Each item is formatted with its own ToString, so [1, 2, 3] with ', ' gives '1, 2,
            // 3'.
            return string.Join(separator, source.Select(c => c.ToString()).ToArray());
        }

        /// <summary>
        /// Возвращает новую строку, в которой обычные пробелы заменены
        /// пробелами-неразрывниками (<see cref="UTFNbsp"/>)
        /// </summary>
        /// <param name="s">строка</param>
        public static string SetNonBreakSpaces(this string s)
        {
            return s.Replace(" ", UTFNbsp);
        }

        public static string ConvertHtmlNonBreakSpaceToText(this string s)
        {
            // Only the exact lowercase '&nbsp;' entity is replaced; '&#160;' and other entities
            // stay.
            return s.Replace("&nbsp;", UTFNbsp);
        }

        /// <summary>Заменяет во всей строке пробелы-неразрывники на ничего.
        /// </summary>
        /// <param name="s">строка</param>
        public static string RemoveNonBreakSpaces(this string s)
        {
            return s.Replace(UTFNbsp, "");
        }

        public static string TrimIfNotNull(this string s)
        {
            return s?.Trim();
        }

        public static string TrimSafe(this string s)
        {
            // Unlike TrimIfNotNull, null becomes an empty string here.
            return s != null
                       ? s.Trim()
                       : "";
        }

        public static string CollapseMultipleSpaces(this string s)
        {
            // Only runs of ordinary spaces collapse ('a   b' gives 'a b'); tabs, newlines and
            // non-breaking spaces are left alone.
            return string.IsNullOrEmpty(s) ? s : multipleSpacesRegex.Replace(s, " ");
        }

        public static string RemoveSuffix(this string s, string suffix)
        {
            // Removes the suffix once: 'file.txt.txt' minus '.txt' gives 'file.txt'.
            return s.EndsWith(suffix) ? s.Substring(0, s.Length - suffix.Length) : s;
        }

        public static int[] IndexOfAll(this string sourceString, string subString)
        {
            // The substring is escaped and matched literally, and matches do not overlap, so 'aa'
            // in 'aaaa' gives [0, 2].
            return Regex.Matches(sourceString, Regex.Escape(subString))
                        .Cast<Match>()
                        .Select(m => m.Index)
                        .ToArray();
        }

        public static string EmptyIfNull(this string s)
        {
            return s ?? string.Empty;
        }

        [CanBeNull]
        public static string NullIfEmpty(this string s)
        {
            // Only an exactly empty string becomes null; whitespace-only strings are kept.
            return s == string.Empty ? null : s;
        }

        private static readonly Regex multipleSpacesRegex = new Regex(@"[ ]{2,}");

        public static string Capitalize(this string s)
        {
            if (string.IsNullOrEmpty(s) || char.IsUpper(s[0]))
                return s;

            var chars = s.ToCharArray();
            // Uses the Russian culture's casing, whereas Decapitalize uses invariant rules.
            chars[0] = CoreHelpers.russianCulture.TextInfo.ToUpper(chars[0]);
            return new string(chars);
        }

        public static bool EqualsIgnoreCase(this string s, string other)
        {
            return string.Equals(s, other, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Filled string is not null and not empty ("")
        /// </summary>
        public static bool IsFilled(this string s)
        {
            return !string.IsNullOrEmpty(s);
        }

        public static bool IsFilledWithoutSpaces(this string s)
        {
            return !string.IsNullOrWhiteSpace(s);
        }

        /// <summary>
        /// Not filled string is null or empty ("")
        /// </summary>
        public static bool IsNotFilled(this string s)
        {
            return !s.IsFilled();
        }

        /// <summary>
        /// Returns the extension lowercased without dots: 'Photo.JPG' gives 'jpg', a path without
        /// extension gives '', and a null path gives null.
        /// </summary>
        public static string GetFileExtension(this string filePath)
        {
            return Path.GetExtension(filePath)?.ToLowerInvariant().Replace(".", string.Empty);
        }

        /// <summary>
        /// Matches every char that is not a digit, a space or a comma, so replacing matches with ''
        /// keeps only those three kinds.
        /// </summary>
        private static readonly Regex OnlyNumbersAndSpacesRegex = new Regex("[^0-9 ,]");

        public static bool FileNameIsImage(this string filename)
        {
            return GetFileExtension(filename).ExtensionIsImage();
        }

        /// <summary>
        /// Compares case-insensitively; extensions are given without the dot, as GetFileExtension
        /// produces them.
        /// </summary>
        public static bool FileNameExtensionOfAny(this string filename, params string[] extensions)
        {
            var fileExtension = filename.GetFileExtension();
            return extensions.Select(x => x.ToLowerInvariant())
                             .Contains(fileExtension.ToLowerInvariant());
        }

        /// <summary>
        /// Lowercase and dotless, matching the form GetFileExtension returns.
        /// </summary>
        public static readonly string[] ImageExtensions = new[]
                                                 {
                                                     "jpeg",
                                                     "jpg",
                                                     "png",
                                                     "gif"
                                                 };

        public static bool ExtensionIsImage(this string extension)
        {
            return ImageExtensions.Contains(extension.ToLowerInvariant());
        }

        /// <summary>
        /// Appends to the search text a copy of it that keeps only digits, spaces and commas.
        /// For example for text "№ 25, 124" search text will be "№ 25, 124  25, 124"
        /// </summary>
        public static string GetFormattedSearchText(this string text)
        {
            return text + " " + OnlyNumbersAndSpacesRegex.Replace(text, string.Empty);
        }

        /// <summary>
        /// Returns how many chars of textViewText a highlight spans once interleaved spaces are
        /// counted, growing the prefix length by one per recursive call. For example, with text '12
        /// 345 руб', highlight '12345' and start length 5, the prefix '12 34' fails; at length 6,
        /// '12 345' stripped equals the highlight, so the result is 6. If the whole text is reached
        /// without a match, the result is the highlight's own length.
        /// </summary>
        public static int SearchSpaces(string textViewText, string highLightText, int highlightLength, int spaceCount = 0)
        {
            var sub = textViewText.Substring(0, Math.Min(highlightLength, textViewText.Length));
            // Counts ordinary, non-breaking and thin spaces, the same three kinds OriginalIndex
            // skips.
            var thisSpaceCount = sub.Count(x => x == ' ' || x == '\u00A0' || x == '\u2009');
            if (highLightText == sub.TrimSpaces())
            {
                return highlightLength;
            }

            // This case covers a highlight that sits inside the prefix rather than at its start,
            // e.g. '№ 12 345'.
            if (sub.Replace(UTFThinsp, "").Replace(" ", "").Replace(UTFNbsp, "")
                   .Contains(highLightText))
            {
                // Maps the match position from the stripped prefix back to the displayed text. For
                // '№ 12 345' the stripped index 1 maps to 2. The code then counts spaces in the
                // next highLightText.Length chars and adds that count to the highlight's length.
                var selectionStart = OriginalIndex(sub, sub.Replace(UTFThinsp, "").Replace(" ", "").Replace(UTFNbsp, "")
                                                           .IndexOf(highLightText));
                sub = textViewText.Substring(selectionStart, highLightText.Length);
                thisSpaceCount = sub.Count(x => x == ' ' || x == '\u00A0' || x == '\u2009');

                return highLightText.Length + thisSpaceCount;
            }

            if (highlightLength >= textViewText.Length)
            {
                return highLightText.Length;
            }

            highlightLength++;

            return SearchSpaces(textViewText, highLightText, highlightLength, thisSpaceCount);
        }

        /// <summary>
        /// Maps an index in text with the three space kinds removed back to the index in text
        /// itself. In 'a b', stripped index 1 ('b') maps to 2. An index beyond the last non-space
        /// char gives text.Length.
        /// </summary>
        private static int OriginalIndex(string text, int strippedIndex)
        {
            var count = 0;
            for (var index = 0; index < text.Length; index++)
            {
                var c = text[index];
                if (c == ' ' || c == '\u00A0' || c == '\u2009')
                {
                    continue;
                }

                if (count == strippedIndex)
                {
                    return index;
                }

                count++;
            }

            return text.Length;
        }

        /// <summary>
        /// Метод приводит строку к int, при неудаче возвращает значение по умолчанию - 0
        /// </summary>
        /// <param name="s">строка, должна содержать числовой тип</param>
        /// <param name="defaultInt">Значение по умолчанию</param>
        /// <returns>numeric</returns>
        public static int CastToIntOrDefault(this string s, int defaultInt = 0)
        {
            // int.TryParse allows surrounding whitespace and a sign, so ' 42 ' gives 42, while
            // '4.2', an overflowing number or null gives defaultInt.
            return s != null
                       ? int.TryParse(s, out var numeric) ? numeric : defaultInt
                       : defaultInt;
        }
    }
}
