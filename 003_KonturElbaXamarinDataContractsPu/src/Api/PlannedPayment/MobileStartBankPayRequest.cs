/*
 * Starts bank payment for the given payment ids on one bank account, with a first number.
 */
using System;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.PlannedPayment
{
    public class MobileStartBankPayRequest
    {
        public Guid[] PaymentsIds { get; set; }
        public int FirstNumber { get; set; }
        public Guid BankAccountId { get; set; }
    }
}
