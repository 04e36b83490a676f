/*
 * Describes an in-app purchase: the chosen tariff level and period, the receipt data and
 * transaction id, and the price as a decimal with a separate currency code string.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.Iap
{
    public class MobilePurchaseData
    {
        public MobileTariffLevel TariffLevel { get; set; }
        public MobileTariffPeriod TariffPeriod { get; set; }
        public string ReceiptData { get; set; }
        public string TransactionId { get; set; }
        public decimal Price { get; set; }
        public string CurrencyCode { get; set; }
    }
}
