/*
 * Sends a contractor's locally stored group mapping to the server. The handler switches the shared
 * organization scope to the command's organization. It then looks up the GroupMapping whose
 * EntityId equals the command's Id and whose type is Contractor, and passes it to the group API.
 */
using System.Linq;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Groups;
using Kontur.Elba.Mobile.Core.DomainModel.Groups;
using Kontur.Elba.Mobile.Core.Storage;
using EntityType = Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.MobileGroupType;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class MapContractorGroupCommandHandler : ISynchronizationCommandHandler<MapContractorGroupCommand>
    {
        private readonly IGroupApi groupApi;
        private readonly SelectedOrganizationScopeSingleton selectedOrganizationScope;

        public MapContractorGroupCommandHandler(IGroupApi groupApi, SelectedOrganizationScopeSingleton selectedOrganizationScope)
        {
            this.groupApi = groupApi;
            this.selectedOrganizationScope = selectedOrganizationScope;
        }

        public Task Execute(MapContractorGroupCommand command)
        {
            // The scope is a shared singleton, so the organization is set from the command before
            // querying through it.
            selectedOrganizationScope.ChangeOrganization(command.OrganizationId);

            var groupMapping = selectedOrganizationScope
                .Select<GroupMapping>()
                .Where(x => x.EntityId == command.Id && x.Type == EntityType.Contractor)
                .FirstOrDefault();

            // When no mapping exists there is nothing to send, and an already completed task is
            // returned.
            return groupMapping != null
                ? groupApi.SaveGroupMapping(groupMapping)
                : Task.FromResult(0);
        }
    }
}
