// Stand-in for Android.Support.V7.App.ActionBar (Xamarin.Android.Support.v7.AppCompat): the title, up button and custom view of a screen, shown on its Toolbar.
using Android.App;
using Android.Views;

namespace Android.Support.V7.App
{
	public class ActionBar : Java.Lang.Object
	{
		readonly Activity activity;
		readonly Android.Support.V7.Widget.Toolbar toolbar;
		Android.Views.View customView;
		bool showTitle = true;
		bool showCustom;
		bool homeAsUp;
		Android.Graphics.Drawables.Drawable upIndicator;

		internal ActionBar(Activity activity, Android.Support.V7.Widget.Toolbar toolbar)
		{
			this.activity = activity;
			this.toolbar = toolbar;
			if (toolbar != null)
				TitleChanged(activity.Title);
		}

		public Android.Views.View CustomView
		{
			get { return customView; }
		}

		public bool IsShowing { get; private set; } = true;

		/// <summary>Presses the up button: the activity gets OnOptionsItemSelected with Android.Resource.Id.Home.</summary>
		internal void NavigateUp()
		{
			var menu = new MenuBuilder(activity);
			var home = menu.Add(0, Android.Resource.Id.Home, 0, new Java.Lang.String(activity.Title ?? ""));
			var compat = activity as AppCompatActivity;
			if (!activity.PerformOptionsItemSelected(home) && compat != null)
				compat.OnSupportNavigateUp();
		}

		internal void TitleChanged(string title)
		{
			if (toolbar != null)
				toolbar.Title = showTitle ? title : null;
		}

		/// <summary>An expanded action view (a search box) stands on the activity's toolbar under its item's id until it collapses.</summary>
		internal static void ShowActionView(Android.Content.Context context, IMenuItem item, bool shown)
		{
			var toolbar = (context as AppCompatActivity)?.SupportActionBar.toolbar;
			var view = item.ActionView;
			if (toolbar == null)
				return;
			if (view.Id == Android.Views.View.NoId)
				view.Id = item.ItemId;
			if (shown && view.Parent == null)
				toolbar.AddView(view);
			else if (!shown && view.Parent == toolbar)
				toolbar.RemoveView(view);
		}

		public void SetCustomView(int resId)
		{
			var parent = (ViewGroup)toolbar;
			var view = LayoutInflater.From(toolbar != null ? toolbar.Context : activity).Inflate(resId, parent, false);
			SetCustomView(view);
		}

		public void SetCustomView(Android.Views.View view)
		{
			SetCustomView(view, new LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
		}

		public void SetCustomView(Android.Views.View view, LayoutParams layoutParams)
		{
			if (customView != null && toolbar != null)
				toolbar.RemoveView(customView);
			customView = view;
			if (view == null)
				return;
			view.LayoutParameters = layoutParams;
			if (toolbar != null)
			{
				toolbar.AddView(view);
				view.Visibility = showCustom ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		public void SetDisplayShowCustomEnabled(bool showCustom)
		{
			this.showCustom = showCustom;
			if (customView != null)
				customView.Visibility = showCustom ? ViewStates.Visible : ViewStates.Gone;
		}

		public void SetDisplayShowTitleEnabled(bool showTitle)
		{
			this.showTitle = showTitle;
			TitleChanged(activity.Title);
		}

		public void SetDisplayHomeAsUpEnabled(bool showHomeAsUp)
		{
			homeAsUp = showHomeAsUp;
			// With no indicator set, the up button is a transparent drawable. The library shows
			// the theme's up arrow instead.
			if (toolbar != null)
				toolbar.NavigationIcon = showHomeAsUp ? upIndicator ?? new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent) : null;
		}

		public void SetHomeAsUpIndicator(int resId)
		{
			SetHomeAsUpIndicator(activity.Resources.GetDrawable(resId));
		}

		public void SetBackgroundDrawable(Android.Graphics.Drawables.Drawable d)
		{
			if (toolbar != null)
				toolbar.Background = d;
		}

		public void SetHomeAsUpIndicator(Android.Graphics.Drawables.Drawable indicator)
		{
			upIndicator = indicator;
			if (toolbar != null && homeAsUp)
				toolbar.NavigationIcon = indicator;
		}

		public void Show()
		{
			IsShowing = true;
			if (toolbar != null)
				toolbar.Visibility = ViewStates.Visible;
		}

		public void Hide()
		{
			IsShowing = false;
			if (toolbar != null)
				toolbar.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// This stub has no Gravity member. The library's LayoutParams(width, height) also centres
		/// the view vertically at the start edge.
		/// </summary>
		public class LayoutParams : ViewGroup.MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}
		}
	}
}
