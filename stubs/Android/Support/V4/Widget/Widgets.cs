// Stand-in for Android.Support.V4.Widget NestedScrollView, SwipeRefreshLayout and ImageViewCompat (Xamarin.Android.Support.Core.UI/Compat): a scrolling frame, a pull-to-refresh frame (nothing pulls it) and the image tint helper.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.Widget
{
	public class NestedScrollView : FrameLayout
	{
		public NestedScrollView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		int ScrollRange
		{
			get { return ChildCount == 0 ? 0 : Math.Max(0, GetChildAt(0).Height - (Height - PaddingTop - PaddingBottom)); }
		}

		public override void ScrollTo(int x, int y)
		{
			base.ScrollTo(Math.Max(0, x), Math.Max(0, Math.Min(y, ScrollRange)));
		}

		public void SmoothScrollTo(int x, int y)
		{
			ScrollTo(x, y);
		}

		public override bool CanScrollVertically(int direction)
		{
			return direction < 0 ? ScrollY > 0 : ScrollY < ScrollRange;
		}
	}

	public class SwipeRefreshLayout : ViewGroup
	{
		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public bool Refreshing { get; set; }

		public int[] ColorScheme { get; private set; } = new int[0];

		public void SetColorSchemeColors(params int[] colors)
		{
			ColorScheme = colors ?? new int[0];
		}

		public event EventHandler Refresh;

		/// <summary>A finger pulls the frame down: it shows its spinner and tells the app to refresh.</summary>
		internal void Pull()
		{
			Refreshing = true;
			Refresh?.Invoke(this, EventArgs.Empty);
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		}
	}

	public static class ImageViewCompat
	{
		public static void SetImageTintList(ImageView view, ColorStateList tintList)
		{
			view.ImageTintList = tintList;
		}
	}
}
