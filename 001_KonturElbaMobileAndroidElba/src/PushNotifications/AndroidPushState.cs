/*
 * Decides whether the push token must be fetched or deleted. It combines the stored push settings,
 * a configured every-launch flag and which notification types the preconfigurator reports as
 * turned on. A static flag, set by AlreadyGetToken and reset by ClearAlreadyGetToken, makes both
 * checks return false for the rest of the process once a token has been obtained.
 */
using Kontur.Elba.Mobile.AndroidElba.Infrastructure;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PushNotifications;

namespace Kontur.Elba.Mobile.AndroidElba.PushNotifications
{
	public class AndroidPushState
	{
		private readonly PushNotificationsSettingsStore pushNotificationsSettingsStore;
		private readonly bool resolveAndroidPushTokenEveryLaunch;
		private readonly PushPreconfigurator preconfigurator;
		
		/// <summary>
		/// Static, so the flag is shared by every instance and lasts as long as the process.
		/// </summary>
		private static bool alreadyGetToken
		{
			get;
			set;
		}

		public AndroidPushState(PushNotificationsSettingsStore pushNotificationsSettingsStore
			, bool resolveAndroidPushTokenEveryLaunch
			, PushPreconfigurator preconfigurator)
		{
			this.pushNotificationsSettingsStore = pushNotificationsSettingsStore;
			this.resolveAndroidPushTokenEveryLaunch = resolveAndroidPushTokenEveryLaunch;
			this.preconfigurator = preconfigurator;
		}

		public bool NeedUpdate()
		{
			if (alreadyGetToken)
				return false;
			var settings = pushNotificationsSettingsStore.GetOrCreate();
			
			// Order matters here. A false CertUpdateOn2018 forces an update even if the user
			// declined pushes. Apart from that, a decline blocks the update. Otherwise an update
			// is due when no token is stored or a new one is needed.
			if (settings.CertUpdateOn2018 == false)
				return true;
			if (settings.PushUserDeclined == true)
				return false;
			return settings.GcmToken.IsNotFilled() || needNewToken();
		}
		
		public bool NeedDelete()
		{
			return needNewToken() && pushNotificationsSettingsStore.GetOrCreate().GcmToken.IsFilled();
		}

		private bool needNewToken()
		{
			if (alreadyGetToken)
				return false;
			//при апдейте приложения
			if (VersionUpdated())
				return true;
			//каждый запуск приложения
			if (resolveAndroidPushTokenEveryLaunch)
				return true;
			//если не все нотифи включены, включим
			if (!preconfigurator.TypeTurnedOn(PushNotificationType.SpecialOffers))
				return true;
			// Any of the three notification types being off is enough to request a new token.
			if (!preconfigurator.TypeTurnedOn(PushNotificationType.News))
				return true;
			if (!preconfigurator.TypeTurnedOn(PushNotificationType.LetterReceived))
				return true;
			return false;
		}
		
		private bool VersionUpdated()
		{
			var settings = pushNotificationsSettingsStore.GetOrCreate();
			// Any difference from the stored version, including a downgrade, counts as an update.
			return settings.ApplicationVersion != ApplicationVersion.GetVersion();
		}

		public void AlreadyGetToken()
		{
			alreadyGetToken = true;
		}

		public void ClearAlreadyGetToken()
		{
			alreadyGetToken = false;
		}
	}
}
