/*
 * Tax kinds with explicit values 0 to 8, from Usn to MainTax.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.Payments
{
    public enum MobileTaxType
    {
        Usn = 0,
        Patent = 1,
        Nds = 2,
        Ndfl = 3,
        Envd = 4,
        Ndf6Doc = 5,
        TradingFee = 6,
        Others = 7,
        MainTax = 8,
    }
}
