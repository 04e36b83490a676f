/*
 * Saves and deletes KDR lines on the server through two POST endpoints under MobileEditPayment,
 * each scoped by organization id.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Api.KdrLines
{
    public class KdrLineApi : IKdrLineApi
    {
        private readonly IElbaEndpoint elba;

        public KdrLineApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        /// <summary>
        /// The line is converted to its mobile contract and posted to Save. The line's own
        /// OrganizationId is used as the scope.
        /// </summary>
        public Task PublishKdrLine(DomainModel.KdrLine kdrLine)
        {
            return HttpHelpers.PostTo(elba, "MobileEditPayment/Save")
                              .WithOrganizationId(kdrLine.OrganizationId)
                              .WithJsonBody(Converter.ToMobile(kdrLine))
                              .ExecuteAsync();
        }

        /// <summary>
        /// Deletion sends only the id as a query parameter. The organization scope must be passed
        /// in separately.
        /// </summary>
        public Task DeleteKdrLine(Guid kdrLineId, Guid organizationId)
        {
            return HttpHelpers.PostTo(elba, "MobileEditPayment/Delete")
                              .WithOrganizationId(organizationId)
                              .WithQuery("id", kdrLineId.ToString())
                              .ExecuteAsync();
        }
    }
}
