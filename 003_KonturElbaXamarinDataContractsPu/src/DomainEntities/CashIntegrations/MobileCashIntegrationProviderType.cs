namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities.CashIntegrations
{
    public enum MobileCashIntegrationProviderType
    {
        LifePay = 0,
        KonturMarket = 1,
        LiteBox = 2,
        ModulKassa = 3,
        Ofd = 4
    }
}
