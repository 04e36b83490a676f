/*
 * Supplies contractor suggestions for autocomplete by searching the contractor index and mapping
 * each hit to its id and name. When the query is not filled and AddEmptyContractor is on, a "no
 * contractor" entry with a null id is placed before the results so the user can clear the choice.
 */
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.UI.Dialogs;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.Core.Business
{
	public class ContractorAutocompleteSource : IAutocompleteSource<ContractorAutocompleteItem>
	{
		public ContractorAutocompleteSource(ContractorSearchIndexRepository contractorSearchIndexRepository)
		{
			this.contractorSearchIndexRepository = contractorSearchIndexRepository;

		}
		public Task<IEnumerable<ContractorAutocompleteItem>> GetItems(string text)
		{
			var items = contractorSearchIndexRepository.GetList(text).Select(x => new ContractorAutocompleteItem()
			{
				ContractorId = x.Id,
				ContractorName = x.Name
			}).ToArray();
			// For example, empty text with the default flag returns the placeholder followed by
			// all index results, while any typed text returns only the matches.
			if (text.IsFilled() || !AddEmptyContractor) return Task.FromResult((IEnumerable<ContractorAutocompleteItem>)items);
			return Task.FromResult(emptyContractorAutocompleteItems.Concat(items));
		}
		/// <summary>
		/// Defaults to true, so callers must turn it off to suppress the placeholder.
		/// </summary>
		public bool AddEmptyContractor { get; set; } = true;

		private readonly ContractorSearchIndexRepository contractorSearchIndexRepository;
		/// <summary>
		/// A null ContractorId is what marks this entry as selecting no contractor.
		/// </summary>
		private readonly ContractorAutocompleteItem[] emptyContractorAutocompleteItems = new[]
		{
			new ContractorAutocompleteItem()
			{
				ContractorId = null,
				ContractorName = "Без контрагента"
			}
		};
	}
}
