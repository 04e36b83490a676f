/*
 * Fetches the list of organizations the current user can access, returned as the server's mini
 * contracts without conversion.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Network;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.Api.Organizations
{
    public class OrganizationApi : IOrganizationApi
    {
        private readonly IElbaEndpoint elba;

        public OrganizationApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        public async Task<MobileOrganizationMini[]> GetOrganizations()
        {
            // No organization id is attached, since this call lists organizations rather than
            // working inside one.
            var organizations = await HttpHelpers.Get(elba, "MobileOrganizations/List")
                                                 .ExecuteAsync<MobileOrganizationMini[]>()
                                                 .ConfigureAwait(false);
            return organizations;
        }
    }
}
