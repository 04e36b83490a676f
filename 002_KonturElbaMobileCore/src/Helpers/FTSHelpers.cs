/*
 * Builds a full-text search string from several inputs: the trimmed non-blank parts are joined
 * with spaces, lowercased, passed through RemoveQuotes, and ё is replaced by е.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class FTSHelpers
    {
        public static string GetValidSearchStringFromArray(params string[] strings)
        {
            var stringBuilder = new StringBuilder();

            foreach (var value in strings)
            {
                var valueTrimmed = value.TrimSafe();
                if (StringHelpers.IsFilled(valueTrimmed))
                {
                    stringBuilder.Append(valueTrimmed).Append(" ");
                }
            }

            // Lowercasing comes first, so Ё is folded too. For example, (" Ёлка ", "Дом") builds
            // "Ёлка Дом ", which becomes "ёлка дом " before the other steps.
            return StringHelpers.RemoveQuotes(stringBuilder.ToString().EmptyIfNull().ToLowerInvariant()).Replace("ё", "е");
        }
    }
}
