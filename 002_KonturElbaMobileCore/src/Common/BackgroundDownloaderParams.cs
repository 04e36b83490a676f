/*
 * Background update intervals in seconds: 300 for debug builds, 3600 (one hour) on Android and 960
 * (16 minutes) on iOS.
 */
namespace Kontur.Elba.Mobile.Core.Common
{
	public static class BackgroundDownloaderParams
	{
		public const int DebugBackgroundUpdateIntervalInSeconds = 300;

		public const int BackgroundUpdateIntervalInSecondsAndroid = 3600;

		public const int BackgroundUpdateIntervalInSecondsIos = 960;
	}
}
