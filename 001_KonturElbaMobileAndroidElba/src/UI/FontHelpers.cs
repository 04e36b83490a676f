/*
 * Extension methods that switch a TextView between regular, medium and light sans-serif typefaces.
 * Regular and medium keep the view's current style, such as bold or italic, and use the enum's
 * default when the view has no typeface. Light always resets the style to Normal.
 */
using Android.Graphics;
using Android.Widget;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
    public static class FontHelpers
    {
        private static TypefaceStyle GetCurrentTypefaceStyle(TextView textView) => textView.Typeface?.Style ?? default;

        public static void SetRobotoRegular(this TextView textView)
        {
            var style = GetCurrentTypefaceStyle(textView);
            textView.SetTypeface(Typeface.SansSerif, style);
        }

        public static void SetRobotoMedium(this TextView textView)
        {
            var style = GetCurrentTypefaceStyle(textView);
            textView.SetTypeface(Typeface.Create("sans-serif-medium", style), style);
        }

        public static void SetRobotoLight(this TextView textView)
        {
            textView.SetTypeface(Typeface.Create("sans-serif-light", TypefaceStyle.Normal), TypefaceStyle.Normal);
        }
    }
}
