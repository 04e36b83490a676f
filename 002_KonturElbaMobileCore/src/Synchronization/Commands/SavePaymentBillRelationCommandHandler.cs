/*
 * Publishes one locally stored payment-bill relation to the server. The handler switches the
 * shared organization scope to the command's organization, loads the relation by the command's Id,
 * and publishes it together with the organization id.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.PaymentBillRelation;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class SavePaymentBillRelationCommandHandler : ISynchronizationCommandHandler<SavePaymentBillRelationCommand>
    {
        private readonly IPaymentBillRelationApi paymentBillRelationApi;
        private readonly SelectedOrganizationScopeSingleton selectedOrganizationScope;

        public SavePaymentBillRelationCommandHandler(IPaymentBillRelationApi paymentBillRelationApi, SelectedOrganizationScopeSingleton selectedOrganizationScope)
        {
            this.paymentBillRelationApi = paymentBillRelationApi;
            this.selectedOrganizationScope = selectedOrganizationScope;
        }

        public Task Execute(SavePaymentBillRelationCommand command)
        {
            selectedOrganizationScope.ChangeOrganization(command.OrganizationId);

            // The qualified name is needed because an imported namespace is also called
            // PaymentBillRelation.
            var paymentBillRelation = selectedOrganizationScope.GetByIdOrDefault<DomainModel.PaymentBillRelation>(command.Id);

            // A missing relation yields a completed task without a call.
            return paymentBillRelation != null
                ? paymentBillRelationApi.PublishPaymentBillRelation(paymentBillRelation, command.OrganizationId)
                : Task.FromResult(true);
        }
    }
}
