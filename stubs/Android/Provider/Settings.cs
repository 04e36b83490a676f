// Stand-in for Android.Provider.Settings (Mono.Android): settings screens' actions and the secure settings (the device id).
using System;
using Android.Content;

namespace Android.Provider
{
	public static class Settings
	{
		public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
		public const string ActionAppNotificationSettings = "android.settings.APP_NOTIFICATION_SETTINGS";
		public const string ActionFingerprintEnroll = "android.settings.FINGERPRINT_ENROLL";
		public const string ExtraAppPackage = "android.provider.extra.APP_PACKAGE";

		public static class Secure
		{
			public const string AndroidId = "android_id";

			static string androidId;

			internal static void Reset()
			{
				androidId = null;
			}

			/// <summary>A secure setting; "android_id" is a random 64-bit hex id made once per device data folder.</summary>
			public static string GetString(ContentResolver resolver, string name)
			{
				if (name != AndroidId)
					return null;
				if (androidId == null)
				{
					var preferences = SharedPreferences.Open("device_settings");
					androidId = preferences.GetString(AndroidId, null);
					if (androidId == null)
					{
						var bytes = new byte[8];
						new Random().NextBytes(bytes);
						androidId = BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
						preferences.Edit().PutString(AndroidId, androidId).Commit();
					}
				}
				return androidId;
			}
		}
	}
}
