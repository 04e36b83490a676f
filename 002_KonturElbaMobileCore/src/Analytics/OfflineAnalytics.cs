/*
 * Reports a single analytics event tagged with whether the network is reachable at call time and,
 * when known, the current organization.
 */
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Network;

namespace Kontur.Elba.Mobile.Core.Analytics
{
	public class OfflineAnalytics
	{
		private readonly INetworkAvailability networkAvailability;
		private readonly IOrganizationContext organizationContext;
		private readonly AnalyticsWrapper analytics;

		public OfflineAnalytics(INetworkAvailability networkAvailability, IOrganizationContext organizationContext, AnalyticsWrapper analytics)
		{
			this.networkAvailability = networkAvailability;
			this.organizationContext = organizationContext;
			this.analytics = analytics;
		}

		public void SendEvent(string actionData)
		{
			var organizationId = organizationContext.GetOrDefault();
			// The second argument is "ON" or "OFF" from the network check. The third is the
			// organization id's string form, or "" when no organization is set, so the event is
			// still sent.
			analytics.SendEvent(actionData, networkAvailability.IsAvailable() ? "ON" : "OFF", organizationId == null ? "" : organizationId.ToString());
		}
	}
}
