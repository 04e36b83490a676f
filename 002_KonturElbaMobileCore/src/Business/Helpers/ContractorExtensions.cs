/*
 * Gives a contractor's short name: null for a null contractor, the stored ShortName when it is
 * non-empty, and otherwise a name generated from Name and passed through EmptyIfNull.
 */
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
    public static class ContractorExtensions
    {
        public static string GetShortName(this Contractor contractor)
        {
            if (contractor == null) return null;
            if (!string.IsNullOrEmpty(contractor.ShortName))
                return contractor.ShortName;

            return ContractorShortNameGenerator.Generate(contractor.Name).EmptyIfNull();
        }
    }
}
