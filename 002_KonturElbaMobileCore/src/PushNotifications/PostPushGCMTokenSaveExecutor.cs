/*
 * Turns on push login for this device once, after the push settings are saved. Under a lock,
 * AfterSave reads the settings, creating them if needed, and goes on only when the on-start flag
 * is not false and a GCM token is present. It then clears the flag and pushes a
 * SetThisDeviceForPushAuth command for the current organization to the lazily resolved server.
 */
using System;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;

namespace Kontur.Elba.Mobile.Core.PushNotifications
{
	public class PostPushGCMTokenSaveExecutor
	{
		private readonly PushNotificationsSettingsStore pushNotificationsSettingsStore;
		private readonly Lazy<IServer> server;
		private readonly IOrganizationContext organizationContext;
		private readonly object lockObject = new object();

		public PostPushGCMTokenSaveExecutor(PushNotificationsSettingsStore pushNotificationsSettingsStore, Lazy<IServer> server, IOrganizationContext organizationContext)
		{
			this.pushNotificationsSettingsStore = pushNotificationsSettingsStore;
			this.server = server;
			this.organizationContext = organizationContext;
		}

		public void AfterSave()
		{
			lock (lockObject)
			{
				var notificationSettings = pushNotificationsSettingsStore.GetOrCreate();
				if (notificationSettings.OnStartTurnOnPushLoginForThisDevice == false)
					return;
				if (!notificationSettings.GcmToken.IsFilled())
					return;

				// The flag is cleared inside the lock before the push, so a concurrent or later
				// call sees false and returns. The command is therefore pushed at most once each
				// time the flag is set.
				pushNotificationsSettingsStore.Modify(settings => settings.OnStartTurnOnPushLoginForThisDevice = false);
				server.Value.Push(new SetThisDeviceForPushAuth(organizationContext.Require()));
			}
		}
	}
}
