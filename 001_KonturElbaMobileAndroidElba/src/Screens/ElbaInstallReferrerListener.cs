/*
 * Receives the install-referrer broadcast and passes a non-empty referrer string to
 * UtmMetricsService. The dependency container is built first if the app has not yet created it.
 */
using Android.App;
using Android.Content;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.DomainModel;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Shared;
using SimpleContainer;

namespace Kontur.Elba.Mobile.AndroidElba.Screens
{
	/// <summary>
	/// Only senders holding the install-packages permission can deliver this broadcast.
	/// </summary>
	[BroadcastReceiver(Exported = true, Permission = "android.permission.INSTALL_PACKAGES")]
	[IntentFilter(new[] { "com.android.vending.INSTALL_REFERRER" })]
	public class ElbaInstallReferrerListener : BroadcastReceiver
	{
		public override void OnReceive(Context context, Intent intent)
		{
			var referrer = intent?.Extras?.GetString("referrer");
			if (referrer.IsFilled())
			{
				// The broadcast can arrive when no container has been built yet, so one is built
				// from this context before the service is read.
				if (ElbaApplication.Container == null)
					ContainerBuilder.Build(context, true);
				ElbaApplication.Container.Get<UtmMetricsService>().UtmData = referrer;
			}
		}
	}
}
