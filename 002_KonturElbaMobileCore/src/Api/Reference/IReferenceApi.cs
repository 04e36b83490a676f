/*
 * Reference lookups: bank matches for autocomplete from search text, and payment reference data.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;

namespace Kontur.Elba.Mobile.Core.Api.Reference
{
    public interface IReferenceApi
    {
        Task<BankInfoForAutocomplete[]> FindBankAccount(string searchText);
    	Task<MobilePaymentReferences> GetPaymentReference();
    }
}
