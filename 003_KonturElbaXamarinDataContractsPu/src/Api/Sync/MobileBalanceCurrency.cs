/*
 * Three currencies with implicit values: Ruble 0, Dollar 1, Euro 2.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Sync
{
    public enum MobileBalanceCurrency
    {
        Ruble,
        Dollar,
        Euro
    }
}
