/*
 * Style for pages marked with NavigationBarBlackAttribute. It shows the back arrow, paints the
 * toolbar black and tints the back icon white.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI.Styles
{
    public class NavigationBarBlackStyle : IStyle<NavigationBarBlackAttribute>
    {
        public void Apply(StyleContext context, NavigationBarBlackAttribute attribute)
        {
            var activity = context.Native;
            
            activity.ShowBackArrow(true);
            
            var actionBar = activity.GetToolbar();

            var androidContext = context.Native.GetContext();
            actionBar.SetBackgroundDrawable(
                UIHelpersAndroid.GetColorDrawableCrossplatform(androidContext, Resource.Color.black));

            var drawable = UIHelpersAndroid.GetDrawableCrossplatform(androidContext, Resource.Drawable.ic_arrow_back);
            var color = UIHelpersAndroid.GetColorObjectCrossplatform(androidContext, Resource.Color.white); 
            // SrcAtop keeps the icon's shape and alpha while replacing its colour with white.
            drawable.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
            actionBar.SetHomeAsUpIndicator(drawable);

            // Status bar colouring is only attempted on API 21 and newer.
            if ((int) Build.VERSION.SdkInt >= 21)
            {
                activity.GetWindow().SetStatusBarColor(Color.Black);
                // Clears only the LightStatusBar flag and keeps the other visibility flags, so
                // status bar icons are drawn light on the black bar.
                activity.GetWindow().DecorView.SystemUiVisibility = (StatusBarVisibility)((SystemUiFlags)activity.GetWindow().DecorView.SystemUiVisibility & ~SystemUiFlags.LightStatusBar);
            }
        }
    }
}
