/*
 * Links one payment to one bill by Guid and records the decimal sum applied between them.
 */
using System;
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities
{
    public class MobilePaymentBillRelation : MobileOrganizationEntity
    {
        public Guid PaymentId { get; set; }

        public Guid BillId { get; set; }

        public decimal UsedSum { get; set; }
    }
}
