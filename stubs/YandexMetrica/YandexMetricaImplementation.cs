// Stand-in for YandexMetricaAndroid.YandexMetricaImplementation (YandexMetrica SDK for Android): activation with the app's key.
using Android.Content;
using YandexMetricaPCL;

namespace YandexMetricaAndroid
{
	public static class YandexMetricaImplementation
	{
		/// <summary>The configuration the app activated with, or null before Activate.</summary>
		public static YandexMetricaConfig Config { get; private set; }

		public static void Activate(Context context, YandexMetricaConfig config)
		{
			Config = config;
		}
	}
}
