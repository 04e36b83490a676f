/*
 * Autocomplete source entry for a contractor filter: GetTextValue returns ContractorName, so a
 * null name gives null text; ContractorId may be null.
 */
using System;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class ContractorAutocompleteFilterItem : IAutocompleteSourceItem<ContractorAutocompleteFilterItem>
    {
        public Guid? ContractorId { get; set; }

        public string ContractorName { get; set; }

        public string GetTextValue()
        {
            return ContractorName;
        }

        public bool LastItem { get; set; }
    }
}
