/*
 * Payment settings for one bank in a self-insurance task: the first payment order number, flags
 * for printing, signing and integrated payment, and a payment URL.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
    public class MobileSelfInsuranceBankTaskInfo
    {
        public int FirstPaymentOrderNumber { get; set; }
        public bool PaymentNumberAlreadyPrinted { get; set; }
        public bool SupportPaymentsSignature { get; set; }
        public string PaymentUrl { get; set; }
        public bool CanDoIntegratedPay { get; set; }
    }
}
