/*
 * Providers numbered 0 to 8 with no gaps and no aliases. LifePay (0) is the default value.
 */
namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.CashIntegrations
{
    public enum MobileCashIntegrationProviderType
    {
        LifePay = 0,
        KonturMarket = 1,
        LiteBox = 2,
        ModulKassa = 3,
        Ofd = 4,

        Atol = 5,
        Ev580Fr = 6,
        ShtrihM = 7,
        ShtrihM5G = 8,
    }
}
