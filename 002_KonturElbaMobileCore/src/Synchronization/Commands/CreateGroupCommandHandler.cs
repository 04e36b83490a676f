/*
 * Sends a locally stored group to the server through the contractor-group API call. The shared
 * selected-organization scope is switched to the command's organization first. Then the group is
 * read by the command's id and passed on.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using Elba.Mobile.Core.Api.Groups;
    using Elba.Mobile.Core.DomainModel.Groups;
    using Elba.Mobile.Core.Storage;
    using System.Threading.Tasks;

    public class CreateGroupCommandHandler : ISynchronizationCommandHandler<CreateGroupCommand>
    {
        private readonly IGroupApi groupApi;
        private readonly SelectedOrganizationScopeSingleton selectedOrganizationScope;

        public CreateGroupCommandHandler(IGroupApi groupApi, SelectedOrganizationScopeSingleton selectedOrganizationScope)
        {
            this.groupApi = groupApi;
            this.selectedOrganizationScope = selectedOrganizationScope;
        }

        public Task Execute(CreateGroupCommand command)
        {
            // Sets the organization that the following lookup reads from.
            this.selectedOrganizationScope.ChangeOrganization(command.OrganizationId);
            var subject = this.selectedOrganizationScope.GetByIdOrDefault<Group>(command.Id);
            return this.groupApi.CreateContractorGroup(subject);
        }
    }
}
