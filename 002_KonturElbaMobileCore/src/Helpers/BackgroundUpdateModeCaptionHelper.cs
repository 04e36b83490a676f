/*
 * Turns a background update mode into the Russian caption shown to the user: disabled, Wi-Fi only,
 * or enabled.
 */
using System;
using Kontur.Elba.Mobile.Core.DomainModel;

namespace Kontur.Elba.Mobile.Core.Helpers
{
    public static class BackgroundUpdateModeCaptionHelper
    {
        public static string GetTitle(this BackgroundUpdateMode backgroundUpdateMode)
        {
            switch (backgroundUpdateMode)
            {
                case BackgroundUpdateMode.Off:
                    return "Отключена";
                case BackgroundUpdateMode.WiFi:
                    return "Только на Wi-Fi";
                case BackgroundUpdateMode.All:
                    return "Включена";
                default:
                    // A value outside the three named members, such as a cast integer, throws
                    // instead of returning a caption.
                    throw new ArgumentOutOfRangeException(nameof(backgroundUpdateMode), backgroundUpdateMode, null);
            }
        }
    }
}
