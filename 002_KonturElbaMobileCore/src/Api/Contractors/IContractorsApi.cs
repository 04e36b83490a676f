/*
 * Publishes or deletes contractors on the server, with deletion reporting a bool, and fetches a
 * URL string per contractor id.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Contractors;

namespace Kontur.Elba.Mobile.Core.Api.Contractors
{
    public interface IContractorsApi
    {
        Task PublishContractor(Contractor contractor);
        Task<bool> DeleteContractor(Guid id, Guid organizationId);
    	Task<string> GetFocusUrl(Guid contractorId);
    }
}
