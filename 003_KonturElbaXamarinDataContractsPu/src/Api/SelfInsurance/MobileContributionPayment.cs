/*
 * Holds a contribution's saved sum and its automatically computed sum, along with the tax receiver
 * they belong to.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
	public class MobileContributionPayment
	{
		public decimal SavedSum { get; set; }

		public decimal AutomaticSum { get; set; }

		public MobileTaxReceiver Type { get; set; }
	}
}
