/*
 * Planned payment status is Unpaid (0) or Paid (1); the four other names alias these two.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments
{
    public enum MobilePlannedPaymentStatus
    {
        Unpaid = 0,
        Paid = 1,

        NotPaid = Unpaid,
        NotPayed = Unpaid,
        HasNotPayment = Unpaid,
        HasPayment = Paid,
    }
}
