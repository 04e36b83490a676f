/*
 * Forwards each view-will-appear notification, with its view context unchanged, to the analytics
 * provider as a page-appear event.
 */
using Kontur.Elba.Mobile.Core.ModelBinding.View;

namespace Kontur.Elba.Mobile.Core.Analytics
{
	public class AnalyticObserver : IObserveViewWillAppear
	{
		private readonly IAnalyticsProvider analyticsProvider;

		public AnalyticObserver(IAnalyticsProvider analyticsProvider)
		{
			this.analyticsProvider = analyticsProvider;
		}
		public void OnViewWillAppear(ViewContext context)
		{
			analyticsProvider.PageAppear(context);
		}
	}
}
