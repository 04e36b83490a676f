/*
 * Supplies contractor suggestions for a filter autocomplete by searching the contractor index with
 * the typed text and mapping each hit to its id and name. No placeholder entry is added, unlike
 * the editing variant.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Documents;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;

namespace Kontur.Elba.Mobile.Core.Business
{
	public class ContractorAutocompleteFilterSource : IAutocompleteSource<ContractorAutocompleteFilterItem>
	{
		public ContractorAutocompleteFilterSource(ContractorSearchIndexRepository contractorSearchIndexRepository)
		{
			this.contractorSearchIndexRepository = contractorSearchIndexRepository;
		}
		/// <summary>
		/// The index search runs synchronously, and ToArray materializes the results once before
		/// they are wrapped in an already completed task.
		/// </summary>
		public Task<IEnumerable<ContractorAutocompleteFilterItem>> GetItems(string text)
		{
			var items = contractorSearchIndexRepository.GetList(text).Select(x => new ContractorAutocompleteFilterItem()
			{
				ContractorId = x.Id,
				ContractorName = x.Name
			}).ToArray();
			return Task.FromResult((IEnumerable<ContractorAutocompleteFilterItem>)items);
		}
		private readonly ContractorSearchIndexRepository contractorSearchIndexRepository;
	}
}
