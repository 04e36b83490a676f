// Stand-in for Android.Support.V7.Widget LinearLayoutManager, GridLayoutManager, DividerItemDecoration and the snap helpers (Xamarin.Android.Support.v7.RecyclerView): every item is laid out in order; the scroll position is the first visible item.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
	using View = Android.Views.View;

	public class LinearLayoutManager : RecyclerView.LayoutManager
	{
		public const int Horizontal = 0;
		public const int Vertical = 1;

		int orientation = Vertical;
		int anchor;

		public LinearLayoutManager(Context context) : this(context, Vertical, false)
		{
		}

		public LinearLayoutManager(Context context, int orientation, bool reverseLayout)
		{
			this.orientation = orientation;
			ReverseLayout = reverseLayout;
		}

		public LinearLayoutManager(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
		{
			string value;
			if (AttributeValues.Of(attrs).TryGetValue("orientation", out value))
				orientation = value == "horizontal" || value == "0" ? Horizontal : Vertical;
		}

		protected LinearLayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public int Orientation
		{
			get { return orientation; }
			set
			{
				if (value != Horizontal && value != Vertical)
					throw new Java.Lang.IllegalArgumentException("invalid orientation:" + value);
				orientation = value;
				RequestLayout();
			}
		}

		public bool ReverseLayout { get; set; }

		public bool StackFromEnd { get; set; }

		public override RecyclerView.LayoutParams GenerateDefaultLayoutParams()
		{
			return new RecyclerView.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
		}

		public override bool CanScrollVertically()
		{
			return orientation == Vertical;
		}

		public override bool CanScrollHorizontally()
		{
			return orientation == Horizontal;
		}

		protected virtual int GetExtraLayoutSpace(RecyclerView.State state)
		{
			return 0;
		}

		public override void OnLayoutChildren(RecyclerView.Recycler recycler, RecyclerView.State state)
		{
			GetExtraLayoutSpace(state);
			// Every item gets a view and is added in order, whatever Orientation, ReverseLayout or
			// StackFromEnd say. The library lays out only what fits on screen.
			for (int i = 0; i < state.ItemCount; i++)
				AddView(recycler.GetViewForPosition(i));
			anchor = Math.Max(0, Math.Min(anchor, state.ItemCount - 1));
		}

		internal override int FirstPositionForDispatch
		{
			get { return anchor; }
		}

		public override void ScrollToPosition(int position)
		{
			anchor = Math.Max(0, position);
			RequestLayout();
		}

		public virtual void ScrollToPositionWithOffset(int position, int offset)
		{
			// The offset is ignored. The library places the item that many pixels from the start
			// edge.
			ScrollToPosition(position);
		}

		public int FindFirstVisibleItemPosition()
		{
			return ItemCount == 0 || ChildCount == 0 ? RecyclerView.NoPosition : Math.Min(anchor, ItemCount - 1);
		}

		public int FindLastVisibleItemPosition()
		{
			return ItemCount == 0 || ChildCount == 0 ? RecyclerView.NoPosition : ChildCount - 1;
		}

		public int FindLastCompletelyVisibleItemPosition()
		{
			return FindLastVisibleItemPosition();
		}
	}

	public class GridLayoutManager : LinearLayoutManager
	{
		public GridLayoutManager(Context context, int spanCount) : base(context)
		{
			// SpanCount is only stored: items are still laid out one after another, as in
			// LinearLayoutManager.
			SpanCount = spanCount;
		}

		public int SpanCount { get; set; }
	}

	public class DividerItemDecoration : RecyclerView.ItemDecoration
	{
		public const int Vertical = 1;

		Drawable divider;

		public DividerItemDecoration(Context context, int orientation)
		{
			// Unlike the library, no divider is read from the theme, so offsets stay zero until
			// SetDrawable, and the divider is never drawn.
			Orientation = orientation;
		}

		public int Orientation { get; set; }

		public void SetDrawable(Drawable drawable)
		{
			divider = drawable ?? throw new Java.Lang.IllegalArgumentException("Drawable cannot be null.");
		}

		public override void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
		{
			if (divider == null)
			{
				outRect.Set(0, 0, 0, 0);
				return;
			}
			if (Orientation == Vertical)
				outRect.Set(0, 0, 0, Math.Max(0, divider.IntrinsicHeight));
			else
				outRect.Set(0, 0, Math.Max(0, divider.IntrinsicWidth), 0);
		}
	}

	public abstract class SnapHelper : Java.Lang.Object
	{
		RecyclerView recyclerView;

		protected SnapHelper()
		{
		}

		public virtual void AttachToRecyclerView(RecyclerView recyclerView)
		{
			// Only the list is stored here, whereas the library also installs scroll and fling
			// listeners.
			this.recyclerView = recyclerView;
		}

		public abstract View FindSnapView(RecyclerView.LayoutManager layoutManager);
	}

	// Snaps to the first visible item.
	public class PagerSnapHelper : SnapHelper
	{
		public override View FindSnapView(RecyclerView.LayoutManager layoutManager)
		{
			var linear = layoutManager as LinearLayoutManager;
			int position = linear == null ? 0 : linear.FindFirstVisibleItemPosition();
			return position == RecyclerView.NoPosition ? null : layoutManager.FindViewByPosition(position);
		}
	}
}
