/*
 * Supplies bank suggestions to an autocomplete by passing the typed text unchanged to the
 * reference API's bank lookup and returning the items it finds as they are.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Reference;
using Kontur.Elba.Mobile.Core.Business.Modals.Autocomplete;

namespace Kontur.Elba.Mobile.Core.Business.Requisites
{
    public class BankAutocompleteSource : IAutocompleteSource<BankInfoForAutocomplete>
    {
        private readonly IReferenceApi referenceApi;

        public BankAutocompleteSource(IReferenceApi referenceApi)
        {
            this.referenceApi = referenceApi;
        }

        public async Task<IEnumerable<BankInfoForAutocomplete>> GetItems(string text)
        {
            return await referenceApi.FindBankAccount(text);
        }
    }
}
