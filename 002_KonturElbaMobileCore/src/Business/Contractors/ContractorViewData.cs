/*
 * One contractor list row: the contractor, its displayed name and the normalized search words to
 * highlight.
 */
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class ContractorViewData
    {
        public Contractor Contractor { get; set; }

        public string ContractorName { get; set; }

        public string[] HighlightedText { get; set; }
    }
}
