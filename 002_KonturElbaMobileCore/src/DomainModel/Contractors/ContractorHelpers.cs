/*
 * Extension methods on Contractor that classify it by INN length, build its lowercase search text,
 * and shorten its short name for display.
 */
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.DomainModel.Contractors
{
    public static class ContractorHelpers
    {
        public static bool IsIp(this Contractor contractor)
        {
            // The check counts characters only: a 12-character INN counts as Ip and a 10-character
            // one as Ul. A null INN counts as empty, so both checks return false.
            return contractor.Inn.EmptyIfNull().Length == 12;
        }

        public static bool IsUl(this Contractor contractor)
        {
            return contractor.Inn.EmptyIfNull().Length == 10;
        }

        public static void SetSearchIndex(this Contractor contractor)
        {
            // A Name of "Abc" with the short name "Abc" gives "abc abc"; a null Name adds nothing
            // before the space.
            contractor.SearchIndex = (contractor.Name + " " + contractor.GetShortName()).ToLowerInvariant();
        }
        
        public static string GetContractorNameWithEndSplitIfNeed(this Contractor contractor)
        {
            var name = contractor.GetShortName();
            // Names longer than 22 characters are cut to 19 plus "...", so a 30-character name
            // comes back with 22 characters.
            return name.Length > 22 ? name.Substring(0, 19) + "..." : name;
        }
        
        public static string GetContractorLongNameWithEndSplitIfNeed(this Contractor contractor)
        {
            var name = contractor.GetShortName();
            // Same rule with a 32-character limit: 29 characters are kept and "..." is added.
            return name.Length > 32 ? name.Substring(0, 29) + "..." : name;
        }
    }
}
