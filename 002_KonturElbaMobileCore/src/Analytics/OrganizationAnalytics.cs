/*
 * Sends category/action events labelled with the current organization's id, and drops them when no
 * organization is selected.
 */
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.Analytics
{
	public class OrganizationAnalytics
    {
    	private readonly AnalyticsWrapper analyticsWrapper;
  		private readonly IOrganizationContext organizationContext;

        public OrganizationAnalytics(AnalyticsWrapper analyticsWrapper, IOrganizationContext organizationContext)
        {
        	this.analyticsWrapper = analyticsWrapper;
            this.organizationContext = organizationContext;
        }

        public void SendEvent(string category, string action)
        {
            var organizationId = organizationContext.GetOrDefault();
            // Unlike OfflineAnalytics, a missing organization suppresses the event rather than
            // sending an empty label. The check also guards the .Value access on the nullable id.
            if (organizationId != null)
            {
                analyticsWrapper.SendEvent(category, action, organizationId.Value.ToString());
            }
        }
    }
}
