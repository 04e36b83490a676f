/*
 * Reads the boolean "ResolveAndroidPushTokenEveryLaunch" setting and supplies it as the same-named
 * constructor argument when the container builds AndroidPushState.
 */
using Kontur.Elba.Mobile.Core.PushNotifications;
using SimpleContainer.Configuration;

namespace Kontur.Elba.Mobile.AndroidElba.PushNotifications
{
	public class AndroidPushStateConfigurator : IServiceConfigurator<AndroidPushState>
	{
		public void Configure(ConfigurationContext context, ServiceConfigurationBuilder<AndroidPushState> builder)
		{
			var resolveAndroidPushTokenEveryLaunch = context.Settings<bool>("ResolveAndroidPushTokenEveryLaunch");
			builder.Dependencies(new { resolveAndroidPushTokenEveryLaunch });
		}
	}
}
