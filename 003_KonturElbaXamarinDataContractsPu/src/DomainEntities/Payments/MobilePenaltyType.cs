/*
 * Penalty kinds with explicit values: UntimelyPaid 0, UntimelyPaidFixedPayment 1.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments
{
    public enum MobilePenaltyType
    {
        UntimelyPaid = 0,
        UntimelyPaidFixedPayment = 1,
    }
}
