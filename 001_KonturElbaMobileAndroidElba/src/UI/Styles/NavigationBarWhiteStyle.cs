/*
 * Style for pages marked with NavigationBarWhiteAttribute. It shows the back arrow, paints the
 * toolbar white and tints the back icon with toolbarIconDark.
 */
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;

namespace Kontur.Elba.Mobile.AndroidElba.UI.Styles
{
    public class NavigationBarWhiteStyle : IStyle<NavigationBarWhiteAttribute>
    {
        public void Apply(StyleContext context, NavigationBarWhiteAttribute attribute)
        {
            var activity = context.Native;
            
            activity.ShowBackArrow(true);
            
            var actionBar = activity.GetToolbar();

            var androidContext = context.Native.GetContext();
            actionBar.SetBackgroundDrawable(
                UIHelpersAndroid.GetColorDrawableCrossplatform(androidContext, Resource.Color.white));

            var drawable = UIHelpersAndroid.GetDrawableCrossplatform(androidContext, Resource.Drawable.ic_arrow_back);
            var color = UIHelpersAndroid.GetColorObjectCrossplatform(androidContext, Resource.Color.toolbarIconDark); 
            drawable.SetColorFilter(color, PorterDuff.Mode.SrcAtop);
            actionBar.SetHomeAsUpIndicator(drawable);

            // Status bar colouring is only attempted on API 21 and newer.
            if ((int) Build.VERSION.SdkInt >= 21)
            {
                activity.GetWindow().SetStatusBarColor(Color.White);
                // Unlike the black style, this replaces all system UI visibility flags with
                // LightStatusBar alone, so status bar icons are drawn dark on the white bar.
                activity.GetWindow().DecorView.SystemUiVisibility = (StatusBarVisibility)SystemUiFlags.LightStatusBar;
            }
        }
    }
}
