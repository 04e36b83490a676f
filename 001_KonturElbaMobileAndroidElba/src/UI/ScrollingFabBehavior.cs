/*
 * A CoordinatorLayout behaviour that fades a floating view out once the app bar has collapsed by
 * 70% or more, and fades it back in below that. CoordinatorLayout calls LayoutDependsOn to choose
 * which siblings to watch (here any AppBarLayout) and calls OnDependentViewChanged whenever one of
 * them moves.
 */
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Util;
using Android.Views;
using System;

namespace Kontur.Elba.Mobile.AndroidElba.UI
{
	/// <summary>
	/// Gives the class a fixed Java name, so a layout's behaviour attribute can refer to it.
	/// </summary>
	[Register("Kontur.Elba.Mobile.AndroidElba.UI.ScrollingFABBehavior")]
	public class ScrollingFABBehavior : CoordinatorLayout.Behavior
	{
		private readonly int mActionBarSize;

		public ScrollingFABBehavior(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			// Reads the theme's actionBarSize in pixels, or 0 when it is missing, and recycles the
			// array right away.
			var a = context.Theme.ObtainStyledAttributes(new int[] { Resource.Attribute.actionBarSize });
			mActionBarSize = a.GetDimensionPixelSize(0, 0);
			a.Recycle();
		}

		public override bool LayoutDependsOn(CoordinatorLayout parent, Java.Lang.Object child, View dependency)
		{
			return dependency is AppBarLayout;
		}

		public override bool OnDependentViewChanged(CoordinatorLayout parent, Java.Lang.Object child, View dependency)
		{
			// Only a child that is a View, paired with an AppBarLayout dependency, is handled;
			// anything else is reported as unchanged.
			if (child is View floatingContainer && dependency is AppBarLayout appBarLayout)
			{
				OnDependentViewChanged(floatingContainer, appBarLayout);
				return true;
			}
			return false;
		}

		private void OnDependentViewChanged(View floatingContainer, AppBarLayout dependency)
		{
			// Collapsed fraction of the bar. For example, Y -150 with TotalScrollRange 200 gives
			// 0.75, which fades the view out. With a range of 0 and Y 0 the result is NaN, both
			// comparisons are false, and nothing changes.
			var offset = Math.Abs(dependency.GetY() / dependency.TotalScrollRange);

			// Each branch starts a fade only when the view's visibility does not already match the
			// target state.
			if (offset >= 0.7 && floatingContainer.Visibility != ViewStates.Gone)
			{
				UIHelpersAndroid.FadeOutFast(floatingContainer);
				return;
			}

			if (offset < 0.7 && floatingContainer.Visibility != ViewStates.Visible)
			{
				UIHelpersAndroid.FadeInFast(floatingContainer);
				return;
			}
		}
	}
}
