// Stand-in for Android.Support.V4.Widget NestedScrollView, SwipeRefreshLayout and ImageViewCompat (Xamarin.Android.Support.Core.UI/Compat): a scrolling frame, a pull-to-refresh frame whose pull a runner triggers, and the image tint helper.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.Widget
{
	using View = Android.Views.View;

	public class NestedScrollView : FrameLayout
	{
		public NestedScrollView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public NestedScrollView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			string value;
			if (AttributeValues.Of(attrs).TryGetValue("fillViewport", out value))
				FillViewport = AttributeValues.ParseBoolean(value, false);
		}

		public bool FillViewport { get; set; }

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
		bool refreshing;
		IOnRefreshListener listener;

		public SwipeRefreshLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		// Setting it from code shows or hides the spinner without telling the listener.
		public bool Refreshing
		{
			get { return refreshing; }
			set { refreshing = value; }
		}

		public int[] ColorScheme { get; private set; } = new int[0];

		public void SetColorSchemeColors(params int[] colors)
		{
			ColorScheme = colors ?? new int[0];
		}

		public void SetOnRefreshListener(IOnRefreshListener listener)
		{
			this.listener = listener;
		}

		RefreshRelay refreshRelay;

		public event EventHandler Refresh
		{
			add
			{
				if (refreshRelay == null || listener != refreshRelay)
				{
					refreshRelay = new RefreshRelay(this);
					SetOnRefreshListener(refreshRelay);
				}
				refreshRelay.Handler += value;
			}
			remove
			{
				if (refreshRelay != null)
					refreshRelay.Handler -= value;
			}
		}

		sealed class RefreshRelay : Java.Lang.Object, IOnRefreshListener
		{
			readonly object sender;
			public EventHandler Handler;

			public RefreshRelay(object sender)
			{
				this.sender = sender;
			}

			public void OnRefresh()
			{
				Handler?.Invoke(sender, EventArgs.Empty);
			}
		}

		// The user's pull: when enabled and not already refreshing, the spinner shows and the listener is told.
		public bool PerformPullToRefresh()
		{
			if (!Enabled || refreshing)
				return false;
			refreshing = true;
			listener?.OnRefresh();
			return true;
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
		}

		public interface IOnRefreshListener : IJavaObject
		{
			void OnRefresh();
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
