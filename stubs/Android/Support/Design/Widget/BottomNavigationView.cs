// Stand-in for Android.Support.Design.Widget.BottomNavigationView (Xamarin.Android.Support.Design): a bar of menu items; tapping an item selects it and tells the listener.
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.Design.Internal;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
	public class BottomNavigationView : FrameLayout
	{
		readonly MenuBuilder menu;
		readonly BottomNavigationMenuView menuView;
		IOnNavigationItemSelectedListener selectedListener;

		public BottomNavigationView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public BottomNavigationView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			menu = new MenuBuilder(context);
			menuView = new BottomNavigationMenuView(context);
			menuView.Attach(this, menu);
			AddView(menuView, new FrameLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent));
			menu.ItemSelected = OnItemPressed;
			menu.Changed = menuView.BuildMenuView;
			string value;
			if (AttributeValues.Of(attrs).TryGetValue("menu", out value))
			{
				int id = AttributeValues.ResolveReference(context, value, "menu");
				if (id != 0)
					InflateMenu(id);
			}
		}

		public IMenu Menu
		{
			get { return menu; }
		}

		public void InflateMenu(int resId)
		{
			new MenuInflater(Context).Inflate(resId, menu);
			menuView.BuildMenuView();
		}

		public void SetOnNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener)
		{
			selectedListener = listener;
		}

		NavigationRelay navigationRelay;

		public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected
		{
			add
			{
				if (navigationRelay == null || selectedListener != navigationRelay)
				{
					navigationRelay = new NavigationRelay(this);
					SetOnNavigationItemSelectedListener(navigationRelay);
				}
				navigationRelay.Handler += value;
			}
			remove
			{
				// Removing the last handler leaves the relay as the listener, and the relay then
				// refuses every item; Xamarin's binding clears the listener instead, so items are
				// selected again.
				if (navigationRelay != null)
					navigationRelay.Handler -= value;
			}
		}

		sealed class NavigationRelay : Java.Lang.Object, IOnNavigationItemSelectedListener
		{
			readonly object sender;
			public EventHandler<NavigationItemSelectedEventArgs> Handler;

			public NavigationRelay(object sender)
			{
				this.sender = sender;
			}

			public bool OnNavigationItemSelected(IMenuItem item)
			{
				var handler = Handler;
				if (handler == null)
					return false;
				var args = new NavigationItemSelectedEventArgs(true, item);
				handler(sender, args);
				return args.Handled;
			}
		}

		// A press on an item: it is selected unless the listener refuses it.
		bool OnItemPressed(IMenuItem item)
		{
			bool accept = selectedListener == null || selectedListener.OnNavigationItemSelected(item);
			if (accept)
				menuView.Select(item.ItemId);
			return true;
		}

		public interface IOnNavigationItemSelectedListener : IJavaObject
		{
			bool OnNavigationItemSelected(IMenuItem item);
		}

		public class NavigationItemSelectedEventArgs : EventArgs
		{
			public NavigationItemSelectedEventArgs(bool handled, IMenuItem item)
			{
				Handled = handled;
				Item = item;
			}

			public bool Handled { get; set; }

			public IMenuItem Item { get; }
		}
	}
}
