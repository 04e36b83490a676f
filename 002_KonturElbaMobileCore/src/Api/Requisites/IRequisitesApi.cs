/*
 * Saves the organization's requisites, passing a fromFocus flag along, and gets the requisites
 * link as a string.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;

namespace Kontur.Elba.Mobile.Core.Api.Requisites {
    public interface IRequisitesApi {
        Task Save(Organization organization, bool fromFocus);
        Task<string> GetRequisitesLink();
    }
}
