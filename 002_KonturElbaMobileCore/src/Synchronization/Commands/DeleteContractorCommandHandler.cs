/*
 * Asks the server to delete a contractor and, if the server answers false, puts the contractor
 * back locally. The restore saves the entity carried in the command into the organization scope.
 * It also rebuilds that contractor's full-text search index entry so it is found by search again.
 * An exception from the API call propagates without any restore.
 */
namespace Kontur.Elba.Mobile.Core.Synchronization.Commands
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Kontur.Elba.Mobile.Core.Api.Contractors;
    using Kontur.Elba.Mobile.Core.Business.KdrLines;
    using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
    using Kontur.Elba.Mobile.Core.Storage;

    public class DeleteContractorCommandHandler : ISynchronizationCommandHandler<DeleteContractorCommand>
    {
        private readonly IContractorsApi contractorApi;
        private readonly OrganizationScope organizationScope;
        private readonly ContractorSearchIndexRepository contractorSearchIndexRepository;

        public DeleteContractorCommandHandler(IContractorsApi contractorApi, OrganizationScope organizationScope, ContractorSearchIndexRepository contractorSearchIndexRepository)
        {
            this.contractorApi = contractorApi;
            this.organizationScope = organizationScope;
            this.contractorSearchIndexRepository = contractorSearchIndexRepository;
        }

        public async Task Execute(DeleteContractorCommand command)
        {
            var response = await this.contractorApi.DeleteContractor(command.Contractor.Id, command.OrganizationId);
            // A false response means the server kept the contractor, so the copy captured in the
            // command is written back to undo the local deletion.
            if (!response)
            {
                this.organizationScope.Save(command.Contractor);
                // The index is rebuilt for this single contractor, keyed by its id.
                this.contractorSearchIndexRepository.CreateIndex(new Business.ChangedDataAdaptedToFTS
                {
                    Contractors = new Dictionary<Guid, Contractor>
                                 {
                                     { command.Contractor.Id, command.Contractor }
                                 }
                });
            }
        }
    }
}
