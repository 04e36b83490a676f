/*
 * Builds the display title for a contribution year. A missing year gets fixed text, 2012 under the
 * first pair of operation codes and 2016 under the second pair get combined titles, and any other
 * year is shown as itself. The KdrLine overload passes in the line's year and code.
 */
using Kontur.Elba.Mobile.Core.DomainModel;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
    public static class ContributionYearTitleHelpers
    {
        const string PreTaxReformsYearTitle = "2013 и раньше";
        const string Before2016YearTitle = "2016 и раньше";

        public static string GetYearTitle(int? contributionYear, string operationTypeCode)
        {
            if (!contributionYear.HasValue)
            {
                return "Не указан";
            }

            if ((operationTypeCode == "б_уплатаНалогов" ||
                 operationTypeCode == "к_уплатаНалогов") &&
                contributionYear == 2012)
            {
                return PreTaxReformsYearTitle;
            }

            if ((operationTypeCode == "б_уплатаСтрахВзносЗаИП" ||
                 operationTypeCode == "к_уплатаСтрахВзносЗаИП") &&
                contributionYear == 2016)
            {
                return Before2016YearTitle;
            }

            // For example, 2012 with any other operation code gives "2012".
            return contributionYear.ToString();
        }

        public static string GetYearTitle(KdrLine kdrLine)
        {
            return GetYearTitle(kdrLine.ContributionYear, kdrLine.OperationTypeCode);
        }

    }
}
