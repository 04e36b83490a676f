/*
 * Reads this app's installed package info and formats its version name followed by the version
 * code in parentheses.
 */
using Android.App;
using Android.Content.PM;

namespace Kontur.Elba.Mobile.AndroidElba.Infrastructure
{
    public static class ApplicationVersion
    {
        public static string GetVersion()
        {
            var info = Android.App.Application.Context.PackageManager.GetPackageInfo("com.kontur_elba", 0);
            return $"{info.VersionName} ({info.VersionCode})";
        }
    }
}
