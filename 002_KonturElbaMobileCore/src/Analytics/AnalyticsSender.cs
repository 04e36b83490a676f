/*
 * Sends an analytics event through the wrapper. The event is labelled with the current
 * organization id, or with an empty label when no organization is set.
 */
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.Analytics
{
	public class AnalyticsSender
	{
		private readonly IOrganizationContext organizationContext;
		private readonly AnalyticsWrapper analytics;

		public AnalyticsSender(IOrganizationContext organizationContext, AnalyticsWrapper analytics)
		{
			this.organizationContext = organizationContext;
			this.analytics = analytics;
		}

		public void Send(string category, string action)
		{
			var organizationId = organizationContext.GetOrDefault();
			// An absent id becomes an empty label rather than null, so the wrapper's null
			// placeholder is never sent here.
			analytics.SendEvent(category, action, !organizationId.HasValue ? "" : organizationId.ToString());
		}
	}
}
