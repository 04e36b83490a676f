/*
 * Marks one planned payment as paid; the paid date and the bank account may be null, and a flag
 * covers creating a Kdr line.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment
{
    public class MakePlannedPaymentPaidRequest
    {
        public bool CreateKdrLine { get; set; }
        public Guid PlannedPaymentId { get; set; }
        public DateTime? PaidDate { get; set; }
        public string DocumentNumber { get; set; }
        public Guid? BankAccountId { get; set; }
    }
}
