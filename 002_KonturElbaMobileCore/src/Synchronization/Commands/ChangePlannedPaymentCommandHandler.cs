/*
 * Publishes a locally stored planned payment to the server for both create and edit commands. Both
 * public overloads reduce the command to its id and organization and call one private method. That
 * method switches the shared selected-organization scope, loads the payment and hands it to the
 * API.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Api;
    using DomainModel;
    using System;
    using System.Threading.Tasks;
    using Storage;

    public class ChangePlannedPaymentCommandHandler : ISynchronizationCommandHandler<CreatePlannedPaymentCommand>, ISynchronizationCommandHandler<EditPlannedPaymentCommand>
    {
        private readonly IPlannedPaymentApi plannedPaymentApi;
        private readonly SelectedOrganizationScopeSingleton selectedOrganizationScope;

        public ChangePlannedPaymentCommandHandler(IPlannedPaymentApi plannedPaymentApi, SelectedOrganizationScopeSingleton selectedOrganizationScope)
        {
            this.plannedPaymentApi = plannedPaymentApi;
            this.selectedOrganizationScope = selectedOrganizationScope;
        }

        public Task Execute(CreatePlannedPaymentCommand command)
        {
            return Execute(command.Id, command.OrganizationId);
        }

        public Task Execute(EditPlannedPaymentCommand command)
        {
            return Execute(command.Id, command.OrganizationId);
        }

        private Task Execute(Guid id, Guid commandOrganizationId)
        {
            // This must come before the lookup so the payment is read from the command's
            // organization.
            this.selectedOrganizationScope.ChangeOrganization(commandOrganizationId);

            var subject = this.selectedOrganizationScope.GetByIdOrDefault<PlannedPayment>(id);
            // A payment no longer stored locally yields a completed task, so the queue deletes the
            // task instead of retrying it.
            if (subject == null)
            {
                return Task.FromResult(true);
            }
            return this.plannedPaymentApi.PublishPlannedPayment(subject);
        }
    }
}
