/*
 * Autocomplete source entry for a contractor, shaped like the filter item: GetTextValue returns
 * ContractorName as the shown text, ContractorId may be null, and LastItem is a settable flag.
 */
using System;
using System.Linq.Expressions;
using JetBrains.Annotations;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;

namespace Kontur.Elba.Mobile.Core.Business.Documents
{
    public class ContractorAutocompleteItem : IAutocompleteSourceItem<ContractorAutocompleteItem>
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
