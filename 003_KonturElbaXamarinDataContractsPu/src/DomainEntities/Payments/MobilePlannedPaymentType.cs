/*
 * Planned payment type with one member, Data, whose value is 0.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments
{
    public enum MobilePlannedPaymentType
    {
        Data = 0,
    }
}
