/*
 * Android service that Firebase calls when the instance id token changes. It builds the container
 * if none exists yet. Then, only when an organization context exists and both the settings store
 * and server resolve, it saves the new token as GcmToken and queues an UpdatePushSettingsCommand
 * so the server receives it.
 */
using Android.App;
using Firebase.Iid;
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.Shared;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;
using SimpleContainer;

namespace Kontur.Elba.Mobile.AndroidElba.PushNotifications
{
	[Service]
	[IntentFilter(new[] { "com.google.firebase.INSTANCE_ID_EVENT" })]
	public class FirebaseTokenRefreshService : FirebaseInstanceIdService
	{
		public override void OnTokenRefresh()
		{
			var refreshedToken = FirebaseInstanceId.Instance.Token;

			if (ElbaApplication.Container == null)
				ContainerBuilder.Build(this, true);

			var pushNotificationsSettingsStore = ElbaApplication.Container.Get<PushNotificationsSettingsStore>();
			var server = ElbaApplication.Container.Get<IServer>();
			if (ElbaApplication.Container.Get<IOrganizationContext>().Exists() && pushNotificationsSettingsStore != null && server != null)
			{
				pushNotificationsSettingsStore.Modify(x => x.GcmToken = refreshedToken);
				server.Push(new UpdatePushSettingsCommand());
			}
		}
	}
}
