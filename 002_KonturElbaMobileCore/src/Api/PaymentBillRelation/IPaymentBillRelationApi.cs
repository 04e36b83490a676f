/*
 * Publishes or deletes a payment-to-bill relation, with each call scoped by organization id. The
 * type is qualified because this namespace shares its name.
 */
using System;
using System.Threading.Tasks;
using Kontur.Elba.Mobile.Core.DomainModel;

namespace Kontur.Elba.Mobile.Core.Api.PaymentBillRelation
{
    public interface IPaymentBillRelationApi
    {
        Task PublishPaymentBillRelation(DomainModel.PaymentBillRelation relation, Guid organizationId);
        Task DeletePaymentBillRelation(Guid id, Guid organizationId);
    }
}
