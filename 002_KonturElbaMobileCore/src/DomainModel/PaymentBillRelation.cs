/*
 * Stores a link between a payment and a bill, with the payment amount used against that bill, as
 * an organization-scoped row.
 */
using System;
using Kontur.Elba.Mobile.Core.Storage;
using static Kontur.Elba.Mobile.Core.Storage.IndexFactory;

namespace Kontur.Elba.Mobile.Core.DomainModel
{
    [Table("PaymentBillRelation")]
    public class PaymentBillRelation : OrganizationEntity, IDefineIndexes<PaymentBillRelation>
    {
        public Guid PaymentId { get; set; }

        public Guid BillId { get; set; }

        public decimal UsedSum { get; set; }

        public void Define(IndexBuilder<PaymentBillRelation> builder)
        {
            // The composite index serves lookups by payment within an organization. Lookups by
            // BillId get no index here.
            builder.Index(x => x.OrganizationId, x => x.PaymentId);
        }
    }
}
