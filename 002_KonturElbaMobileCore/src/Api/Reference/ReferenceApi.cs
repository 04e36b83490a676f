/*
 * Wraps two reference-data calls on the injected Elba endpoint: a bank search that turns the
 * server's MobileBankInfo records into autocomplete entries, and a fetch of payment reference
 * data. Each call is one HTTP request built by chaining a route, its parameters and the execution
 * on IElbaEndpoint.
 */
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Requisites;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Mobile.Core.Api.Reference
{
    public class ReferenceApi : IReferenceApi
    {
        private readonly IElbaEndpoint elba;

        public ReferenceApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task<BankInfoForAutocomplete[]> FindBankAccount(string searchText)
        {
            // Null or empty text returns an empty array at once, so no request is sent while the
            // search field is blank.
            if (string.IsNullOrEmpty(searchText))
                return new BankInfoForAutocomplete[0];

            var banks = await elba
                        .PostTo("MobileReference/FindBankAccounts")
                        .WithQuery("pattern", searchText)
                        .ExecuteAsync<MobileBankInfo[]>()
                        .ConfigureAwait(false);

            // Each bank maps to exactly one autocomplete entry, in the order the server returned
            // them.
            return banks.Select(x =>
            {
                return new BankInfoForAutocomplete(x);
            }).ToArray();
        }

        public async Task<MobilePaymentReferences> GetPaymentReference()
        {
            return await elba
                         .Get("MobilePaymentReference/Get")
                         .ExecuteAsync<MobilePaymentReferences>();
        }
    }
}
