/*
 * One purchasable tariff variant: its level and period, the App Store product id, an optional
 * price with currency symbol and code, and an IsLast flag.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.DomainEntities;

namespace Kontur.Elba.Mobile.Core.DomainModel.Iap
{
	public class Tariff
	{
		public MobileTariffLevel TariffLevel { get; set; }
		public MobileTariffPeriod TariffPeriod { get; set; }
		public string AppStoreProductId { get; set; }
		public decimal? Price { get; set; }
		public string CurrencySymbol { get; set; }
		public string CurrencyCode { get; set; }
		public bool IsLast { get; set; }
	}
}
