/*
 * Asks whether payment orders can be made for the given planned payments on one bank account,
 * given a first number and a count.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment
{
    public class IsPlannedPaymentOrderAvailableRequest
    {
        public Guid[] PlannedPaymentsIds { get; set; }
        public Guid BankAccountId { get; set; }
        public int FirstNumber { get; set; }
        public int Count { get; set; }
    }
}
