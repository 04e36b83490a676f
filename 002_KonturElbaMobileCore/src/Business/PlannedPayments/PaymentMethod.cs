/*
 * Plain settable data holder for one way to pay a planned payment: its method and order type, an
 * optional bank account with its integration state, display title and subtitle, and payment
 * numbering details.
 */
using Kontur.Elba.Mobile.Core.DomainModel.BankAccounts;
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.BankAccounts;

namespace Kontur.Elba.Mobile.Core.Business.PlannedPayments
{
    public class PaymentMethod
    {
        public bool IsDefault { get; set; }
        public PaymentMethodType MethodType { get; set; }
        public MobileBankAccountIntegrationStatus? IntegrationState { get; set; }
        public bool BankSupportPaymentsSignature { get; set; }
        public string Title { get; set; }
        public string Subtitle { get; set; }
        public BankAccount BankAccount { get; set; }
        public int FirstPaymentOrderNumber { get; set; }
        public bool PaymentNumberAlreadyPrinted { get; set; }
        public PaymentOrderType OrderType { get; set; }
    }
}
