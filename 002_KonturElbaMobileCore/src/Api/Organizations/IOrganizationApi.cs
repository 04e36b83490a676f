/*
 * Fetches an array of organization summaries from the server.
 */
using System.Threading.Tasks;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Api.Organizations
{
    public interface IOrganizationApi
    {
        Task<MobileOrganizationMini[]> GetOrganizations();
    }
}
