/*
 * Produces a short display form of a contractor name. Whitespace is collapsed, requisites are
 * removed, a spelled-out legal form is replaced by its abbreviation, words after a leading "ИП "
 * are recased, and whitespace is collapsed again. A null or empty input, or a result that ends up
 * empty, returns the original name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class ContractorShortNameGenerator
    {
        private static readonly Regex removeWhiteSpaceRegex = new Regex(@"\s+");

        public static string Generate(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            // The final collapse removes the double space that the inserted abbreviation and its
            // trailing space can leave.
            var shortName = TrimLongSpaces(DecapitalizeIp(ShortenFormOfIncorporation(TrimLongSpaces(name))));

            return string.IsNullOrEmpty(shortName) ? name : shortName;
        }

        private static string TrimLongSpaces(string name)
        {
            return removeWhiteSpaceRegex.Replace(name, " ").TrimSafe();
        }

        private static string ShortenFormOfIncorporation(string name)
        {
            var nameWithoutRequisites = ContractorRequisitesHelpers.RemoveRequisites(name);
            if (TryMatch(nameWithoutRequisites, out var matchedFilter))
            {
                // Replaces the matched legal-form text with its short key followed by a space.
                // Only the matched occurrence is replaced, not other occurrences of that text.
                var matchedGroup = matchedFilter.Value.Match(nameWithoutRequisites).Groups[1];
                // For "Общество с ограниченной ответственностью Альфа", group 1 is the legal-form
                // phrase at index 0, so the result is "ООО  Альфа" with a double space.
                nameWithoutRequisites = nameWithoutRequisites.Remove(matchedGroup.Index, matchedGroup.Length).Insert(matchedGroup.Index, matchedFilter.Key + " ");
            }

            return ClearName(nameWithoutRequisites);
        }

        private static string DecapitalizeIp(string name)
        {
            // Only names that already begin with the abbreviation and a space are recased, which
            // includes names rewritten by the legal-form step.
            if (!name.StartsWith("ИП "))
            {
                return name;
            }

            // Each word after the prefix is lower-cased and then passed to Capitalize, so an
            // all-caps surname loses its capitals first.
            return "ИП " + wordsRegex.Replace(name.Substring(3), m => m.Groups[0].Value.ToLower().Capitalize());
        }

        private static string ClearName(string str)
        {
            // Doubled commas and doubled apostrophes become a double quote, then spaces, commas
            // and semicolons are trimmed from both ends.
            return str.Replace(",,", "\"").Replace("''", "\"").Trim(' ', ',', ';');
        }

        private static bool TryMatch(string shortName, out KeyValuePair<string, Regex> matchedFilter)
        {
            // Flattens every (abbreviation, pattern) pair, keeps the pairs whose pattern matches
            // the name, and lets SafeTrySingle decide which pair, if any, is returned.
            return filters.SelectMany(x => x.Value.Select(rex => new KeyValuePair<string, Regex>(x.Key, rex)))
                .Where(x => x.Value.Match(shortName).Success)
                .SafeTrySingle(out matchedFilter);
        }

        private static readonly Regex wordsRegex = new Regex(@"\w+");

        /// <summary>
        /// Each phrase becomes a case-insensitive pattern whose group 1 is the phrase between word
        /// boundaries; surrounding whitespace and trailing non-word characters are also matched.
        /// Some entries spell the abbreviation with look-alike Latin letters, so input that mixes
        /// alphabets still matches.
        /// </summary>
        private static readonly IDictionary<string, Regex[]> filters = new Dictionary<string, string[]> {
            {
                "ИП", new[]
                {
                    "ИП",
                    "Индивидуальный предприниматель",
                    "Индивидуального предпринимателя"
                }
            },
            {
                "ООО", new[]
                {
                    "[OО]{3}",
                    "Общество с ограниченной ответственностью",
                    "Общества с ограниченной ответственностью"
                }
            },
            {
                "ОАО", new[]
                {
                    "ОАО",
                    "OAO",
                    "открытое акционерное общество",
                    "открытого акционерного общества"
                }
            },
            {
                "ЗАО", new[]
                {
                    "ЗАО",
                    "закрытое акционерное общество",
                    "закрытого акционерного общества"
                }
            },
            {
                "ТСЖ", new[]
                {
                    "ТСЖ",
                    "товарищество собственников жилья",
                    "товарищества собственников жилья"
                }
            },
            {
                "НКО", new[]
                {
                    "НКО",
                    "HKO",
                    "Некоммерческая организация",
                    "Некоммерческой организаций"
                }
            },
        }.ToDictionary(x => x.Key, x => x.Value.Select(y => new Regex(@"\s*(\b" + y + @"\b)\W*", RegexOptions.IgnoreCase)).ToArray());
    }
}
