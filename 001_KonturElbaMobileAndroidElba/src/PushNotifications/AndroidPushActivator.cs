/*
 * Decides, for an activity, whether push settings must be sent to the server, and handles Google
 * Play services being missing or outdated. UpdateSettingsIfNeed skips demo mode and any case where
 * AndroidPushState reports nothing to update. Otherwise it runs the preconfigurator, then either
 * queues an UpdatePushSettingsCommand or shows Google's resolution dialog. The dialog is tied to
 * request code 512. OnErrorDialogCallbackIfNeeed must be given the activity result so the command
 * is queued after the user resolves the problem.
 */
using Android.App;
using Android.Gms.Common;
using Android.OS;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.ApplicationState;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PushNotifications;
using Kontur.Elba.Mobile.Core.Synchronization;
using Kontur.Elba.Mobile.Core.Synchronization.Commands;

namespace Kontur.Elba.Mobile.AndroidElba.PushNotifications
{
	public class AndroidPushActivator
	{
		private readonly AndroidPushState androidPushState;
		private readonly IServer server;
		private readonly PushPreconfigurator preconfigurator;
		private readonly IInstallationHistory installationHistory;

		private const int googlePlayRequestCode = 512;

		public AndroidPushActivator(AndroidPushState androidPushState, IServer server, PushPreconfigurator preconfigurator, IInstallationHistory installationHistory)
		{
			this.androidPushState = androidPushState;
			this.server = server;
			this.preconfigurator = preconfigurator;
			this.installationHistory = installationHistory;
		}

		public void UpdateSettingsIfNeed(Activity activity)
		{
			if (installationHistory.DemoMode)
				return;

			// Preconfig runs only after both early exits, so nothing is configured in demo mode or
			// when no update is due.
			if (!androidPushState.NeedUpdate())
				return;
			preconfigurator.Preconfig();
			var askForUpdate = false;
			bool needCallUpdateSettings;
			var playServicesAvailable = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(activity);
			if (playServicesAvailable == ConnectionResult.Success)
			{
				// google play services доступны: применяем пуш настройки
				needCallUpdateSettings = true;
			}
			else
			{
				// Only user-resolvable errors, such as services being disabled or out of date,
				// show a dialog. Other failures leave push settings untouched.
				askForUpdate = GoogleApiAvailability.Instance.IsUserResolvableError(playServicesAvailable);
				needCallUpdateSettings = false;
			}
			if(needCallUpdateSettings)
				server.Push(new UpdatePushSettingsCommand());

			//в случае разовой ошибки можно запросить установку/обновление google play services
			if(needCallUpdateSettings == false && askForUpdate)
				GooglePlayServicesUtil.GetErrorDialog(playServicesAvailable, activity, googlePlayRequestCode).Show();
		}

		/// <summary>
		/// Other request codes or a non-Ok result do nothing, so every activity result can be
		/// passed here.
		/// </summary>
		public void OnErrorDialogCallbackIfNeeed(int requestCode, Result resultCode)
		{
			//нажал на диалоге, что надо обновить google play services. После обновления повторно вызвать получение токена
			if (resultCode == Result.Ok && requestCode == googlePlayRequestCode)
				server.Push(new UpdatePushSettingsCommand());
		}
	}
}
