// Stand-in for installing another build of the app: one whose embedded settings.txt names another profile (a test build instead of the production one).
using System.Reflection;
using Kontur.Elba.Mobile.Core.Configuration.Infrastructure;
using Newtonsoft.Json.Linq;

namespace DeviceRunner
{
	/// <summary>
	/// The app reads its settings.txt once a process and keeps it; a phone gets another profile only by installing another
	/// build. The runner plays that install: before a launch it puts the profile into the settings the app has read (the
	/// rest of the file stays as built), or puts back the one the app was built with.
	/// </summary>
	internal static class AppSettings
	{
		static string builtProfile;

		/// <summary>Makes the app start with this profile; null: the one it was built with.</summary>
		public static void UseProfile(string profile)
		{
			Root()["Profile"] = profile ?? builtProfile;
		}

		static JObject Root()
		{
			var field = typeof(SettingsLoader).GetField("rootObject", BindingFlags.Instance | BindingFlags.NonPublic);
			var root = (JObject)field.GetValue(ResourceSettingsLoader.Instance);
			if (builtProfile == null)
				builtProfile = (string)root["Profile"];
			return root;
		}
	}
}
