/*
 * Creates, saves or removes a patent entry through the MobilePatentEntry endpoints, each as one
 * POST whose completion is the only result.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
    public class MobilePatentEntryApi : IMobilePatentEntryApi
    {
        private readonly IElbaEndpoint elba;

        public MobilePatentEntryApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task Save(MobilePatentEntrySaveData patentEntry)
        {
            // Save and Create send the same MobilePatentEntrySaveData shape as JSON and differ
            // only in route. Unlike the patent entity calls, they attach no task identity.
            await elba.PostTo("MobilePatentEntry/Save")
                .WithJsonBody(patentEntry)
                .ExecuteAsync()
                .ConfigureAwait(false);
        }

        public async Task Create(MobilePatentEntrySaveData patentEntry)
        {
            await elba.PostTo("MobilePatentEntry/Create")
                .WithJsonBody(patentEntry)
                .ExecuteAsync()
                .ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            // Removing sends only the id as a query parameter.
            await elba.PostTo("MobilePatentEntry/Remove")
                .WithQuery("id", id.ToString())
                .ExecuteAsync()
                .ConfigureAwait(false);
        }
    }
}
