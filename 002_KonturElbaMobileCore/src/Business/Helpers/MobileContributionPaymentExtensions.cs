/*
 * Prefers the saved sum when it is positive, and falls back to the automatic sum when the saved
 * sum is zero or negative.
 */
using Kontur.Elba.Xamarin.DataContracts.PublicInterface.Mobile.Api.SelfInsurance;

namespace Kontur.Elba.Mobile.Core.Business.Helpers
{
	public static class MobileContributionPaymentExtensions
	{
		public static decimal GetNonEmptySum(this MobileContributionPayment payment)
		{
			if (payment.SavedSum > 0)
				return payment.SavedSum;
			return payment.AutomaticSum;
		}
	}
}
