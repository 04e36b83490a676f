/*
 * Opens a system settings screen for the app. From API 21 the requested screen chooses a specific
 * settings action, and when none applies the app details page opens instead. The intent is started
 * from the kept context.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Kontur.Elba.Mobile.AndroidElba.Keepers;
using Kontur.Elba.Mobile.Core.ModelBinding.ActionResults;
using Kontur.Elba.Mobile.Core.UI.ActionResults;
using ApplicationInfo = Android.Content.PM.ApplicationInfo;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
	public class GoToAppSettingsExecutor : IActionResultExecutor<GoToAppSettingsActionResult>
	{
		public void Execute(GoToAppSettingsActionResult actionResult)
		{
			Intent intent;

			if ((int)Build.VERSION.SdkInt >= 21)
			{
				if (GetIntentAction(actionResult) == null)
				{
					intent = GoToSettings();
				}
				else
				{
					intent = new Intent(GetIntentAction(actionResult));
					ConfigureIntent(intent);
				}
			}
			else
			{
				intent = GoToSettings();
			}
			ContextKeeper.Instance.SafetyGet(ContextGet.StartActivity)
				.StartActivity(intent);
		}

		private void ConfigureIntent(Intent intent)
		{
			// The extras depend on the version: API 21 to 25 get app_package and app_uid, and API
			// 26 and later get the standard ExtraAppPackage. The ranges don't overlap, so exactly
			// one set is added.
			if ((int)Build.VERSION.SdkInt >= 21 && (int)Build.VERSION.SdkInt <= 25)
			{
				intent
					.PutExtra("app_package", Application.Context.PackageName)
					.PutExtra("app_uid", Application.Context.ApplicationInfo.Uid);
			}
			if ((int)Build.VERSION.SdkInt >= 26)
			{
				intent.PutExtra(Settings.ExtraAppPackage, Application.Context.PackageName);
			}
		}

		private Intent GoToSettings()
		{
			return new Intent(Settings.ActionApplicationDetailsSettings, global::Android.Net.Uri.Parse("package:" + Application.Context.PackageName));
		}

		private string GetIntentAction(GoToAppSettingsActionResult actionResult)
		{
			// Notification maps to the notification settings action, and Biometric maps to
			// fingerprint enrollment only from Android P. Self, Biometric on older versions and
			// any other value give null, which falls back to the app details page.
			switch (actionResult.Screen)
			{
				case GoToAppSettingsActionResult.SettingsScreen.Notification:
					return Settings.ActionAppNotificationSettings;

				case GoToAppSettingsActionResult.SettingsScreen.Self:
					return null;

				case GoToAppSettingsActionResult.SettingsScreen.Biometric:
					return Build.VERSION.SdkInt >= BuildVersionCodes.P ? Settings.ActionFingerprintEnroll : null;

				default:
					return null;
			}
		}
	}
}
