/*
 * Pairs a fixed contribution sum with the tax receiver it is paid to.
 */
using Kontur.Elba.Xamarin.DataContracts.CrossplatformEnums;

namespace Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance
{
	public class MobileContributionFixedPayment
	{
		public decimal Sum { get; set; }

		public MobileTaxReceiver Type { get; set; }
	}
}
