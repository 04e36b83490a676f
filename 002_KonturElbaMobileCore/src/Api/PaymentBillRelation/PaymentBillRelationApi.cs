/*
 * Saves and deletes links between payments and bills through POST endpoints under
 * MobilePaymentBillRelation. In both methods the organization scope comes from a parameter, not
 * from the relation object.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Api.PaymentBillRelation
{
    public class PaymentBillRelationApi : IPaymentBillRelationApi
    {
        private readonly IElbaEndpoint elba;

        public PaymentBillRelationApi(IElbaEndpoint elba)
        {
            this.elba = elba;
        }

        /// <summary>
        /// The relation is converted with DomainModel.Converter.ToMobile, and the conversion is
        /// written with its full name. The organizationId argument sets the scope.
        /// </summary>
        public Task PublishPaymentBillRelation(DomainModel.PaymentBillRelation relation, Guid organizationId)
        {
            return HttpHelpers.PostTo(elba, "MobilePaymentBillRelation/Save")
                              .WithOrganizationId(organizationId)
                              .WithJsonBody(DomainModel.Converter.ToMobile(relation))
                              .ExecuteAsync();
        }

        /// <summary>
        /// Deletion needs only the relation id, sent as the id query parameter.
        /// </summary>
        public Task DeletePaymentBillRelation(Guid id, Guid organizationId)
        {
            return HttpHelpers.PostTo(elba, "MobilePaymentBillRelation/Delete")
                              .WithOrganizationId(organizationId)
                              .WithQuery("id", id.ToString())
                              .ExecuteAsync();
        }
    }
}
