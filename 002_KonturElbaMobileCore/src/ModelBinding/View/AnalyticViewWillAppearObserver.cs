/*
 * Reports each view-will-appear event to the analytics provider as a page appearance, passing the
 * whole view context along.
 */
using Kontur.Elba.Mobile.Core.Analytics;

namespace Kontur.Elba.Mobile.Core.ModelBinding.View
{
    public class AnalyticViewWillAppearObserver : IObserveViewWillAppear
    {
        readonly IAnalyticsProvider analytics;

        public AnalyticViewWillAppearObserver(IAnalyticsProvider analytics)
        {
            this.analytics = analytics;
        }

        public void OnViewWillAppear(ViewContext context)
        {
            analytics.PageAppear(context);
        }
    }
}
