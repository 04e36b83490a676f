/*
 * Saves organization requisites and builds a link to the organization's requisites card on the
 * server.
 */
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.Business.Helpers;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.DomainModel.Organizations;
using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Api.Requisites {
    public class RequisitesApi : IRequisitesApi {
        private readonly ElbaEndpoint elba;

        public RequisitesApi(ElbaEndpoint elba) {
            this.elba = elba;
        }

        /// <summary>
        /// Both flags go into the query through bool.ToString(), giving True or False. The body is
        /// the organization's ToMobile form, and the organization id is attached separately.
        /// </summary>
        public Task Save(Organization organization, bool fromFocus) {
            return elba.PostTo("MobileEditOrganization/Save")
                       .WithQuery("fromFocus", fromFocus.ToString())
                       .WithQuery("hasEmployees", organization.HasEmployees.ToString())
                       .WithOrganizationId(organization.Id)
                       .WithJsonBody(organization.ToMobile())
                       .ExecuteAsync();
        }

        public async Task<string> GetRequisitesLink() {
            var url = await elba.Get("MobileEditOrganization/GetRequisitesLink")
                                .ExecuteAsync<string>()
                                .ConfigureAwait(false);

            // The server returns only the tail of the link, which is appended to the base server
            // URL after /card/. For example, a reply X yields base + /card/X.
            return elba.GetBaseServerUrl() + "/card/" + url;
        }
    }
}
