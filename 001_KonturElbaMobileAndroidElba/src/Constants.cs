using Android.Content.PM;

namespace Kontur.Elba.Mobile.AndroidElba
{
    public static class Constants
    {
        /// <summary>
        /// The configuration changes a screen handles itself instead of being recreated: turning
        /// the device and the screen size that changes with it.
        /// </summary>
        public const ConfigChanges ConfigurationChangesList = ConfigChanges.Orientation | ConfigChanges.ScreenSize;
    }
}
