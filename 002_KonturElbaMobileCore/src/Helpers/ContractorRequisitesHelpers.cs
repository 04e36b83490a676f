/*
 * Strips bank and tax details out of a contractor name, and reduces an INN field to its digits.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class ContractorRequisitesHelpers
    {
        private static readonly Regex[] requisitesRegexes =
        {
            new Regex(@"\b\d{20}\b"),
            new Regex(@"\b\d{15}\b"),
            new Regex(@"\b\d{13}\b"),
            new Regex(@"\b\d{12}\b"),
            new Regex(@"\b\d{10}\b"),
            new Regex(@"\b\d{9}\b"),
            new Regex(@"\\0"),
            new Regex(@"/0"),
            new Regex(@"(ИНН)[^A-ZА-ЯЁ]", RegexOptions.IgnoreCase),
            new Regex(@"(КПП)[^A-ZА-ЯЁ]", RegexOptions.IgnoreCase),
            new Regex(@"(ОГРН)[^A-ZА-ЯЁ]", RegexOptions.IgnoreCase),
            new Regex(@"(р/сч|р\.сч\.|р\.сч)[^A-ZА-ЯЁ]", RegexOptions.IgnoreCase),
            new Regex(@"(\\|/)+[^A-ZА-ЯЁ]", RegexOptions.IgnoreCase),
        };

        public static string RemoveRequisites(string name)
        {
            // The regexes apply in array order, and each deletes its matches. For "ООО Альфа ИНН
            // 6612345678" the ten-digit rule removes the number and the ИНН rule removes "ИНН "
            // with its trailing space, leaving "ООО Альфа " before leading zeros and spaces are
            // trimmed.
            return requisitesRegexes.Aggregate(name, (current, nextRegex) => nextRegex.Replace(current, ""))
                .TrimStart('0', ' ')
                .TrimSafe();
        }
        private static readonly Regex simpleExtract = new Regex(@"\D?", RegexOptions.IgnoreCase);

        /// <summary>
        /// Пытается оставить только числовую часть inn
        /// </summary>
        public static string ExtractSimpleInn(string inn)
        {
            if (string.IsNullOrEmpty(inn))
            {
                return "";
            }
            // \D? also matches empty strings, and replacing with "" deletes every non-digit, so
            // "661-234-5678" becomes "6612345678".
            var simpleInn = simpleExtract.Replace(inn, "").EmptyIfNull();
            // Only ten or twelve digits are accepted; any other length gives "".
            if (simpleInn.Length != 10 && simpleInn.Length != 12)
            {
                return "";
            }
            return simpleInn;
        }
    }
}
