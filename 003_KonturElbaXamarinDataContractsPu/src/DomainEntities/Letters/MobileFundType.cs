/*
 * Letter fund kinds with explicit values: Tax is 0, Pfr is 1.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Letters
{
    public enum MobileFundType
    {
        Tax = 0,
        Pfr = 1,
    }
}
