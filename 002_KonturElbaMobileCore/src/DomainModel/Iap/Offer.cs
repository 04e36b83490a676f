/*
 * Tariff offer for purchase: a name, its tariff variants, a short description and two lists of
 * feature descriptions.
 */
namespace Kontur.Elba.Mobile.Core.DomainModel.Iap
{
	public class Offer
	{
		public string TariffName { get; set; }
		public Tariff[] Tariffs { get; set; }
		public string ShortDescription { get; set; }
		public string[] FeatureDescriptionList { get; set; }
		public string[] OnlyWebFeatureDescriptionList { get; set; }
	}
}
