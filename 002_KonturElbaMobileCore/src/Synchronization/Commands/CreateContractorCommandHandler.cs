/*
 * Publishes a locally stored contractor to the server for both create and edit commands. Both
 * overloads reduce the command to its id and organization and share one private method. It
 * switches the shared selected-organization scope to the command's organization, reads the
 * contractor from it and passes it to the contractors API.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.Contractors;
    using Elba.Mobile.Core.DomainModel.Contractors;
    using Elba.Mobile.Core.Storage;
    using System;
    using System.Threading.Tasks;

    public class CreateContractorCommandHandler : ISynchronizationCommandHandler<CreateContractorCommand>, ISynchronizationCommandHandler<EditContractorCommand>
    {
        private readonly IContractorsApi contractorsApi;
        private readonly SelectedOrganizationScopeSingleton selectedOrganizationScope;

        public CreateContractorCommandHandler(IContractorsApi contractorsApi, SelectedOrganizationScopeSingleton selectedOrganizationScope)
        {
            this.contractorsApi = contractorsApi;
            this.selectedOrganizationScope = selectedOrganizationScope;
        }

        public Task Execute(CreateContractorCommand command)
        {
            return Execute(command.Id, command.OrganizationId);
        }

        public Task Execute(EditContractorCommand command)
        {
            return Execute(command.Id, command.OrganizationId);
        }

        private Task Execute(Guid id, Guid commandOrganizationId)
        {
            // This must precede the lookup so the contractor is read from the command's
            // organization.
            this.selectedOrganizationScope.ChangeOrganization(commandOrganizationId);

            var contractor = this.selectedOrganizationScope.GetByIdOrDefault<Contractor>(id);
            // A contractor missing locally yields a completed task, so the queue drops the task
            // without retrying.
            if (contractor == null)
            {
                return Task.FromResult(true);
            }
            return this.contractorsApi.PublishContractor(contractor);
        }
    }
}
