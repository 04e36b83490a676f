/*
 * Turns a validation failure into analytics events, one per validation description, under a
 * per-platform category and labelled with the current organization.
 */
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.ModelBinding.Validation;
using Kontur.Elba.Mobile.Core.PlatformDetecting;

namespace Kontur.Elba.Mobile.Core.Analytics
{
	public class ValidationAnalytics
	{
		private readonly IOrganizationContext organizationContext;
		private readonly AnalyticsWrapper analytics;
		private readonly string validationStatisticTitle;

		public ValidationAnalytics(ICurrentPlatformDetector currentPlatformDetector, IOrganizationContext organizationContext, AnalyticsWrapper analytics)
		{
			this.organizationContext = organizationContext;
			this.analytics = analytics;
			// Computed once per instance, so the platform is read only at construction. A platform
			// whose string form is X yields the category "Validation_X".
			validationStatisticTitle = string.Format("Validation_{0}", currentPlatformDetector.GetPlatform());
		}

		public void Send(ValidationException validation)
		{
			var organizationId = organizationContext.GetOrDefault();
			// Each description becomes its own event, and an empty collection sends nothing. The
			// organization is read once before the loop, so all events share one label, which is
			// "" when none is set.
			foreach (var validationDescription in validation.ValidationDescriptions)
			{
				analytics.SendEvent(validationStatisticTitle, validationDescription, organizationId == null ? "" : organizationId.ToString());
			}
		}
	}
}
