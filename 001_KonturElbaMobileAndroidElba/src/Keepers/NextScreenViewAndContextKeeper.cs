/*
 * Process-wide singleton that lets one component store a view group and a ViewContext for the next
 * screen and another read them later. Both are strong references and stay set until overwritten.
 */
using Android.Views;

using Kontur.Elba.Mobile.Core.ModelBinding.View;

namespace Kontur.Elba.Mobile.AndroidElba.Keepers
{
    public class NextScreenViewAndContextKeeper
    {
        private static NextScreenViewAndContextKeeper instance;

        private NextScreenViewAndContextKeeper()
        {
        }

        public static NextScreenViewAndContextKeeper Instance => instance ?? (instance = new NextScreenViewAndContextKeeper());

        public ViewGroup View { get; set; }

        public ViewContext ViewContext { get; set; }
    }
}
