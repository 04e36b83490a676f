/*
 * Sends an organization's requisites to the server together with its local FromFocus flag. Here
 * the command's Id is the organization's own id, and the organization is read straight from the
 * database rather than through an organization scope.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Api.Requisites;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    public class SaveRequisitesCommandHandler : ISynchronizationCommandHandler<SaveRequisitesCommand>
    {
        private readonly IRequisitesApi requisitesApi;
        private readonly IDatabase database;
        private readonly OrganizationLocalDataRepository organizationLocalDataRepository;

        public SaveRequisitesCommandHandler(IRequisitesApi requisitesApi,
                                            IDatabase database,
                                            OrganizationLocalDataRepository organizationLocalDataRepository)
        {
            this.requisitesApi = requisitesApi;
            this.database = database;
            this.organizationLocalDataRepository = organizationLocalDataRepository;
        }

        public Task Execute(SaveRequisitesCommand command)
        {
            // The same id is used for both the organization row and its local data.
            var organization = database.GetByIdOrDefault<Organization>(command.Id);
            // FromFocus comes from the locally kept data and is sent alongside the organization.
            var fromFocus = organizationLocalDataRepository.GetLocalData(command.Id).FromFocus;

            return requisitesApi.Save(organization, fromFocus);
        }
    }
}
