/*
 * Saves or removes a patent entity through the MobilePatentEntity endpoints. Neither call returns
 * data, so a completed task is the only result.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reporting;

namespace Kontur.Elba.Mobile.Core.Api.Reports
{
    public class MobilePatentEntityApi : IMobilePatentEntityApi
    {
        private readonly IElbaEndpoint elba;

        public MobilePatentEntityApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task Save(MobileTaskIdentity taskIdentity, MobilePatentEntitySaveData patentEntity)
        {
            // The task identity and the JSON body of save data go out in the same POST.
            await elba
                .PostTo("MobilePatentEntity/Save")
                .WithMobileTaskIdentity(taskIdentity)
                .WithJsonBody(patentEntity)
                .ExecuteAsync()
                .ConfigureAwait(false);
        }

        public async Task Remove(Guid id)
        {
            // Removing needs only the entity's id, sent as a query parameter, with no task
            // identity.
            await elba
                .PostTo("MobilePatentEntity/Remove")
                .WithQuery("id", id.ToString())
                .ExecuteAsync()
                .ConfigureAwait(false);
        }
    }
}
