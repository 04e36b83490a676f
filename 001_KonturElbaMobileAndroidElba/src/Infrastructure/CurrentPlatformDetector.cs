/*
 * Identifies the platform as Android, and reports its version as the build codename and SDK level
 * joined by a space, for example "REL 28"; null parts become empty strings.
 */
using Android.OS;
using Kontur.Elba.Mobile.Core.Helpers;
using Kontur.Elba.Mobile.Core.PlatformDetecting;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public class CurrentPlatformDetector : ICurrentPlatformDetector
    {
        public MobilePlatform GetPlatform()
        {
            return MobilePlatform.Android;
        }

        public string GetPlatformVersion()
        {
            return Build.VERSION.Codename.EmptyIfNull() + " " + Build.VERSION.Sdk.EmptyIfNull();
        }
    }
}
