/*
 * A marker attribute and its style handler. The handler shows the back arrow on the hosting
 * activity and makes the top screen header scroll away with the content and come back as soon as
 * the user scrolls in reverse.
 */
using Android.App;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Android.Support.Design.Widget;
using Kontur.Elba.Mobile.AndroidElba.Screens;
using Kontur.Elba.Mobile.AndroidElba.UI.Styles;

namespace Kontur.Elba.Mobile.AndroidElba.UI.Styles
{
    public class InnerListStyleAttribute : System.Attribute
    {
    }

    public class InnerListStyleInvoker : IStyle<InnerListStyleAttribute>
    {
        public void Apply(StyleContext context, InnerListStyleAttribute attribute)
        {
            // The cast requires context.Native to be an IBaseElbaActivity; any other object throws
            // InvalidCastException.
            var activity = (IBaseElbaActivity)context.Native;
            activity.ShowBackArrow(true);

            TurnOnScrollAndHideHeaderMode(activity.GetTopScreenHeaderView());
        }

        private static void TurnOnScrollAndHideHeaderMode(View topScreenHeaderView)
        {
            // The header must sit directly in an AppBarLayout or this cast fails; LayoutParameters
            // is reassigned so the view picks up the changed flags.
            var layoutParams = (AppBarLayout.LayoutParams)topScreenHeaderView.LayoutParameters;
            layoutParams.ScrollFlags = AppBarLayout.LayoutParams.ScrollFlagScroll | AppBarLayout.LayoutParams.ScrollFlagEnterAlways;
            topScreenHeaderView.LayoutParameters = layoutParams;
        }
    }
}
