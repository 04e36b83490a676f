/*
 * An inner-page attribute that may carry a status bar colour string, the style handler that shows
 * the back arrow and applies that colour, and an empty marker attribute.
 */
using Android.App;
using Android.Content.Res;
using Android.OS;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;
using Kontur.Elba.Mobile.Core.Helpers;

namespace Kontur.Elba.Mobile.AndroidElba.UI.Styles
{
    public class InnerPageStyleAttribute : System.Attribute
    {
        public Color? StatusBarColor { get; }
        public InnerPageStyleAttribute(string statusBarColor = null)
        {
            // A null or empty string leaves StatusBarColor null, and so does a string
            // Color.ParseColor rejects, because its exception is swallowed.
            if (statusBarColor.IsEmpty()) return;
            try
            {
                StatusBarColor = Color.ParseColor(statusBarColor);
            }
            catch { }
        }
    }

    public class InnerPageStyleInvoker : IStyle<InnerPageStyleAttribute>
    {
        public void Apply(StyleContext context, InnerPageStyleAttribute attribute)
        {
            var activity = (IBaseElbaActivity) context.Native;
            activity.ShowBackArrow(true);

            // Status bar colouring needs API 21 (Lollipop) or later; on older devices only the
            // back arrow is shown.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Lollipop && attribute != null)
            {
                if (attribute.StatusBarColor.HasValue)
                    activity.GetWindow().SetStatusBarColor(attribute.StatusBarColor.Value);
            }
        }
    }
    public class NavigationBarBlackAttribute : System.Attribute
    {
    }
}
