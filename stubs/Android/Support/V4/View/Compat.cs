// Stand-in for Android.Support.V4.View MenuItemCompat and ViewCompat (Xamarin.Android.Support.Compat): the compatibility helpers, here calling the platform members directly.
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.View
{
	using View = Android.Views.View;

	public static class MenuItemCompat
	{
		public static IMenuItem SetOnActionExpandListener(IMenuItem item, IOnActionExpandListener listener)
		{
			return item.SetOnActionExpandListener(listener == null ? null : new ExpandRelay(listener));
		}

		sealed class ExpandRelay : Java.Lang.Object, IMenuItemOnActionExpandListener
		{
			readonly IOnActionExpandListener listener;

			public ExpandRelay(IOnActionExpandListener listener)
			{
				this.listener = listener;
			}

			public bool OnMenuItemActionCollapse(IMenuItem item)
			{
				return listener.OnMenuItemActionCollapse(item);
			}

			public bool OnMenuItemActionExpand(IMenuItem item)
			{
				return listener.OnMenuItemActionExpand(item);
			}
		}

		public interface IOnActionExpandListener : IJavaObject
		{
			bool OnMenuItemActionCollapse(IMenuItem item);

			bool OnMenuItemActionExpand(IMenuItem item);
		}
	}

	public static class ViewCompat
	{
		public static void SetNestedScrollingEnabled(View view, bool nestedScrolling)
		{
			// Sets the platform property directly, with none of the library's API-level check.
			view.NestedScrollingEnabled = nestedScrolling;
		}
	}
}
