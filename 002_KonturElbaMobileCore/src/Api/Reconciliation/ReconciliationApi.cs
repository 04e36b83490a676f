/*
 * Calculates, saves and deletes reconciliation acts through POST endpoints under
 * MobileReconciliationAct. Every call is scoped by an organization id passed in as a parameter.
 * Request and response data use the server contract types without conversion.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reconciliation;

namespace Kontur.Elba.Mobile.Core.Api.Reconciliation
{
    public class ReconciliationApi : IReconciliationApi
    {
        private readonly IElbaEndpoint elba;

        public ReconciliationApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        /// <summary>
        /// The input data is posted as JSON, and the server's calculated result is returned as the
        /// deserialized response.
        /// </summary>
        public Task<MobileReconciliationCalculatedData> Calculate(MobileReconciliationControllerInputData data, Guid organizationId)
        {
            return HttpHelpers.PostTo(elba, "MobileReconciliationAct/Calculate")
                              .WithOrganizationId(organizationId)
                              .WithJsonBody(data)
                              .ExecuteAsync<MobileReconciliationCalculatedData>();
        }

        /// <summary>
        /// The save data is posted as JSON, and the Guid in the response is returned to the caller.
        /// </summary>
        public Task<Guid> SaveReconciliationAct(MobileReconciliationSaveData data, Guid organizationId)
        {
            return HttpHelpers.PostTo(elba, "MobileReconciliationAct/Save")
                              .WithOrganizationId(organizationId)
                              .WithJsonBody(data)
                              .ExecuteAsync<Guid>();
        }

        /// <summary>
        /// Only Delete takes a cancellation token, and it forwards the token to the request. A null
        /// token is passed on as is. The document id is sent as the id query parameter.
        /// </summary>
        public Task Delete(Guid documentId, Guid organizationId, System.Threading.CancellationToken? cancellationToken = default(System.Threading.CancellationToken?))
        {
            return HttpHelpers.PostTo(elba, "MobileReconciliationAct/Delete")
                              .WithOrganizationId(organizationId)
                              .WithQuery("id", documentId.ToString())
                              .ExecuteAsync(cancellationToken);
        }
    }
}
