/*
 * Publishes one locally stored KDR line to the server after shortening its long text fields. The
 * line is looked up by the command's Id through the shared organization scope, after the scope is
 * switched to the command's organization.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class SaveKdrLineCommandHandler : ISynchronizationCommandHandler<SaveKdrLineCommand>
    {
        private readonly IKdrLineApi kdrLineApi;
        private readonly SelectedOrganizationScopeSingleton selectedOrganizationScope;

        public SaveKdrLineCommandHandler(IKdrLineApi kdrLineApi, SelectedOrganizationScopeSingleton selectedOrganizationScope)
        {
            this.kdrLineApi = kdrLineApi;
            this.selectedOrganizationScope = selectedOrganizationScope;
        }

        public Task Execute(SaveKdrLineCommand command)
        {
            selectedOrganizationScope.ChangeOrganization(command.OrganizationId);

            var kdr = selectedOrganizationScope.GetByIdOrDefault<KdrLine>(command.Id);

            if (kdr != null)
            {
                // Appendix is limited to 700 and Description to 1000 by Truncate; the limits apply
                // to the loaded object only, because nothing is saved back here.
                kdr.Appendix = kdr.Appendix.Truncate(700);
                kdr.Description = kdr.Description.Truncate(1000);
            }

            // A line that is no longer found resolves at once as a completed task.
            return kdr != null
                ? kdrLineApi.PublishKdrLine(kdr)
                : Task.FromResult(true);
        }
    }
}
