/*
 * Sends analytics events in the "SelfInsurance" category, tagged with the current organization id.
 * Send prefixes the event text with a place label stored by an earlier SetPlace call, and
 * SendWithoutPlace does not. The label stays on the instance until it is replaced.
 */
using Kontur.Elba.Mobile.Core.Analytics;
using Kontur.Elba.Mobile.Core.ApplicationState;

namespace Kontur.Elba.Mobile.Core.Business.SelfInsurance
{
    public class SelfInsuranceAnalitics
    {
        private readonly AnalyticsWrapper analytics;
        private readonly IOrganizationContext organizationContext;
        /// <summary>
        /// Starts empty, so Send before SetPlace produces text such as ": value" with no label in
        /// front.
        /// </summary>
        private string Place = "";

        public SelfInsuranceAnalitics(AnalyticsWrapper analytics, IOrganizationContext organizationContext)
        {
            this.analytics = analytics;
            this.organizationContext = organizationContext;
        }

        public void SetPlace(string place)
        {
            Place = place;
        }

        public void Send(string value)
        {
            analytics.SendEvent("SelfInsurance", Place + ": " + value, GetOrganizationId());
        }

        public void SendWithoutPlace(string value)
        {
            analytics.SendEvent("SelfInsurance", value, GetOrganizationId());
        }

        private string GetOrganizationId()
        {
            // With no organization in context the id is sent as an empty string, never null.
            var organizationId = organizationContext.GetOrDefault();
            if (organizationId != null)
            {
                return organizationId.ToString();
            }

            return "";
        }
    }
}
