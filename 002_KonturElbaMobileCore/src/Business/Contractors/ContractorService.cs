/*
 * Decides whether a contractor is referenced elsewhere and performs its deletion. CantDelete
 * returns true if any Document names the contractor as contractor, consignee or principal, or if
 * any KdrLine names it as contractor. Delete does not call CantDelete, so callers must check it
 * first. Delete removes the contractor's search index, pushes a delete command to the server and
 * then removes it from local storage.
 */
using System;
using System.Linq;
using Kontur.Elba.Mobile.Core.Business.KdrLines;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;
using Kontur.Elba.Mobile.Core.DomainModel.Documents;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using Kontur.Elba.Mobile.Core.Storage;

namespace Kontur.Elba.Mobile.Core.Business.Contractors
{
    public class ContractorService
    {
        private readonly OrganizationScope organizationScope;
        private readonly ContractorSearchIndexRepository contractorSearchIndexRepository;
        private readonly IServer server;

        public ContractorService(OrganizationScope organizationScope,
            ContractorSearchIndexRepository contractorSearchIndexRepository, IServer server)
        {
            this.organizationScope = organizationScope;
            this.contractorSearchIndexRepository = contractorSearchIndexRepository;
            this.server = server;
        }

        public bool CantDelete(Guid contractorId)
        {
            // Any single match is enough. The KdrLine query runs only when no document matches.
            return organizationScope.Select<Document>().Where(x => x.ContractorId == contractorId
                                                                   || x.ConsigneeId == contractorId ||
                                                                   x.PrincipalId == contractorId).Any() ||
                   organizationScope.Select<KdrLine>().Where(x => x.ContractorId == contractorId).Any();
        }

        public void Delete(Contractor contractor)
        {
            // The index entry is removed first, so the deleted contractor no longer turns up in
            // search.
            contractorSearchIndexRepository.DeleteIndex(contractor.Id);
            server.Push(new DeleteContractorCommand(contractor));
            organizationScope.Delete(contractor);
        }
    }
}
