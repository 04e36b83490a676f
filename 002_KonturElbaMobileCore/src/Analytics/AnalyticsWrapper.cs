/*
 * Gates every call to the analytics provider on the build profile and replaces null arguments with
 * placeholder values before forwarding them. Each send method returns early, doing nothing, unless
 * the current profile is the production profile.
 */
using System;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure.Profile;

namespace Kontur.Elba.Mobile.Core.Analytics
{
	public class AnalyticsWrapper
	{
		private readonly IAnalyticsProvider analyticsProvider;
		private readonly bool isDebugProfile;

		public AnalyticsWrapper(IAnalyticsProvider analyticsProvider, Configuration.Infrastructure.Profile.CurrentProfile profile)
		{
			this.analyticsProvider = analyticsProvider;
			// Computed once at construction, so a later profile change does not affect this
			// instance.
			isDebugProfile = !profile.Is<Configuration.Infrastructure.Profile.ProductionProfile>();
		}

		public static string API_KEY = "YOUR_ANALYTICS_API_KEY";

		public void SendEvent(string category, string action, string label)
		{
			if(isDebugProfile) return;
			// Null inputs become descriptive text, for example a null action is sent as "action is
			// null", so the provider never receives null here.
			analyticsProvider.SendEvent(category ?? "category is null", action ?? "action is null", label ?? "label is null");
		}

		public void SendException(string message, Exception exception)
		{
			if (isDebugProfile) return;
            analyticsProvider.SendException(message ?? "message is null", exception ?? new Exception("exception is null"));
        }

		public void SendMessage(string format, params object[] args)
		{
			if (isDebugProfile) return;
			analyticsProvider.SendMessage(format ?? "message is null", args ?? new object[0]);
		}

		public void SendUserId(string id)
		{
			if (isDebugProfile) return;
			analyticsProvider.SendUserID(id ?? "id is null");
		}
	}
}
