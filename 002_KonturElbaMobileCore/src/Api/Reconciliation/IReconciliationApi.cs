/*
 * Reconciliation acts: the server calculates data from input, saves an act and returns its Guid,
 * or deletes one. Only deletion takes a cancellation token, and it is optional.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Reconciliation;

namespace Kontur.Elba.Mobile.Core.Api.Reconciliation
{
    public interface IReconciliationApi
    {
        Task<MobileReconciliationCalculatedData> Calculate(MobileReconciliationControllerInputData data, Guid organizationId);
        Task<Guid> SaveReconciliationAct(MobileReconciliationSaveData data, Guid organizationId);
        Task Delete(Guid documentId, Guid organizationId, CancellationToken? cancellationToken = null);
    }
}
