// Stand-in for Android.Support.V7.Widget.RecyclerView (Xamarin.Android.Support.v7.RecyclerView): adapters, view holders and layout managers; every item is laid out (one child per item) on the UI thread's next turn after a change.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
	using View = Android.Views.View;

	public partial class RecyclerView : ViewGroup
	{
		public const int NoPosition = -1;
		public const long NoId = -1;
		public const int InvalidType = -1;
		public const int ScrollStateIdle = 0;
		public const int ScrollStateSettling = 2;

		Adapter adapter;
		LayoutManager layout;
		ItemAnimator itemAnimator;
		readonly List<ItemDecoration> decorations = new List<ItemDecoration>();
		readonly List<OnScrollListener> scrollListeners = new List<OnScrollListener>();
		readonly Recycler recycler;
		readonly State state = new State();
		bool layoutPending;
		bool computingLayout;
		bool scrolledSinceLayout;
		int scrollState;
		List<View> laidOut;

		public RecyclerView(Context context) : this(context, null)
		{
		}

		public RecyclerView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public RecyclerView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			recycler = new Recycler(this);
			itemAnimator = new DefaultItemAnimator();
		}

		// --- adapter and layout manager ---

		public virtual void SetAdapter(Adapter adapter)
		{
			if (this.adapter != null)
			{
				this.adapter.Detach(this);
				this.adapter.OnDetachedFromRecyclerView(this);
			}
			recycler.Clear();
			RemoveAllViews();
			this.adapter = adapter;
			if (adapter != null)
			{
				adapter.Attach(this);
				adapter.OnAttachedToRecyclerView(this);
			}
			layout?.OnAdapterChanged(this.adapter, adapter);
			ScheduleLayout();
		}

		public Adapter GetAdapter()
		{
			return adapter;
		}

		public virtual void SetLayoutManager(LayoutManager layout)
		{
			if (this.layout != null)
			{
				recycler.Clear();
				RemoveAllViews();
				this.layout.SetRecyclerView(null);
			}
			this.layout = layout;
			layout?.SetRecyclerView(this);
			ScheduleLayout();
		}

		public LayoutManager GetLayoutManager()
		{
			return layout;
		}

		public void SetItemAnimator(ItemAnimator animator)
		{
			itemAnimator = animator;
		}

		public void AddItemDecoration(ItemDecoration decor)
		{
			AddItemDecoration(decor, -1);
		}

		public void AddItemDecoration(ItemDecoration decor, int index)
		{
			if (index < 0)
				decorations.Add(decor);
			else
				decorations.Insert(index, decor);
			ScheduleLayout();
		}

		public void RemoveItemDecoration(ItemDecoration decor)
		{
			decorations.Remove(decor);
			ScheduleLayout();
		}

		public void AddOnScrollListener(OnScrollListener listener)
		{
			scrollListeners.Add(listener);
		}

		// --- layout ---

		public bool IsComputingLayout
		{
			get { return computingLayout; }
		}

		internal void ScheduleLayout()
		{
			if (layoutPending)
				return;
			layoutPending = true;
			new Handler(Looper.MainLooper).Post(DispatchLayout);
		}

		// Lays every item out: the layout manager takes views from the recycler, which reuses holders whose item did not change.
		void DispatchLayout()
		{
			layoutPending = false;
			if (adapter == null || layout == null)
				return;
			if (computingLayout)
			{
				ScheduleLayout();
				return;
			}
			int oldCount = ChildCount;
			int oldFirst = layout.FirstPositionForDispatch;
			computingLayout = true;
			try
			{
				state.ItemCount = adapter.ItemCount;
				state.IsPreLayout = false;
				recycler.ScrapAll();
				laidOut = new List<View>();
				layout.OnLayoutChildren(recycler, state);
				ReplaceChildren(laidOut);
				laidOut = null;
				recycler.RecycleScrap();
				foreach (var holder in recycler.Attached)
					holder.LayoutPosition = holder.Position;
				// Each decoration fills a fresh rect that is then dropped, so item offsets never
				// inset or move a child here, unlike the library, which applies them to the
				// child's bounds.
				foreach (var child in Children)
					foreach (var decoration in decorations.ToArray())
						decoration.GetItemOffsets(new Rect(), child, this, state);
				layout.OnLayoutCompleted(state);
			}
			finally
			{
				computingLayout = false;
				laidOut = null;
			}
			if (scrolledSinceLayout || ChildCount != oldCount || layout.FirstPositionForDispatch != oldFirst)
			{
				scrolledSinceLayout = false;
				DispatchOnScrolled(0, 0);
			}
		}

		internal void AddLaidOutView(View view, int index)
		{
			if (laidOut == null)
			{
				if (view.Parent == null)
					AddView(view, index);
				return;
			}
			if (index < 0 || index > laidOut.Count)
				laidOut.Add(view);
			else
				laidOut.Insert(index, view);
		}

		protected override void OnMeasure(int widthSpec, int heightSpec)
		{
			if (layout == null)
			{
				DefaultOnMeasure(widthSpec, heightSpec);
				return;
			}
			state.ItemCount = adapter == null ? 0 : adapter.ItemCount;
			layout.OnMeasure(recycler, state, widthSpec, heightSpec);
		}

		// Items one after another along the layout manager's orientation.
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			// Children are stacked in order with padding and margins, whatever the layout manager
			// decides, while the library's RecyclerView leaves placing children to its layout
			// manager.
			bool horizontal = layout != null && layout.CanScrollHorizontally();
			int position = horizontal ? PaddingLeft : PaddingTop;
			foreach (var child in Children)
			{
				if (child.Visibility == ViewStates.Gone)
					continue;
				var lp = child.LayoutParameters as MarginLayoutParams;
				int leftMargin = lp == null ? 0 : lp.LeftMargin, topMargin = lp == null ? 0 : lp.TopMargin;
				if (horizontal)
				{
					int left = position + leftMargin;
					child.Layout(left, PaddingTop + topMargin, left + child.MeasuredWidth, PaddingTop + topMargin + child.MeasuredHeight);
					position = left + child.MeasuredWidth + (lp == null ? 0 : lp.RightMargin);
				}
				else
				{
					int top = position + topMargin;
					child.Layout(PaddingLeft + leftMargin, top, PaddingLeft + leftMargin + child.MeasuredWidth, top + child.MeasuredHeight);
					position = top + child.MeasuredHeight + (lp == null ? 0 : lp.BottomMargin);
				}
			}
		}

		internal void DefaultOnMeasure(int widthSpec, int heightSpec)
		{
			base.OnMeasure(widthSpec, heightSpec);
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return layout != null ? layout.GenerateDefaultLayoutParams() : new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
		{
			if (p is LayoutParams)
				return new LayoutParams((LayoutParams)p);
			if (p is MarginLayoutParams)
				return new LayoutParams((MarginLayoutParams)p);
			return new LayoutParams(p);
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is LayoutParams;
		}

		// --- scrolling ---

		public int ScrollState
		{
			get { return scrollState; }
		}

		void SetScrollState(int newState)
		{
			if (newState == scrollState)
				return;
			scrollState = newState;
			layout?.OnScrollStateChanged(newState);
			OnScrollStateChanged(newState);
			foreach (var listener in scrollListeners.ToArray())
				listener.OnScrollStateChanged(this, newState);
		}

		public virtual void OnScrollStateChanged(int state)
		{
		}

		public virtual void OnScrolled(int dx, int dy)
		{
		}

		void DispatchOnScrolled(int dx, int dy)
		{
			OnScrolled(dx, dy);
			foreach (var listener in scrollListeners.ToArray())
				listener.OnScrolled(this, dx, dy);
		}

		public virtual void ScrollToPosition(int position)
		{
			if (layout == null)
				return;
			SetScrollState(ScrollStateIdle);
			layout.ScrollToPosition(position);
			scrolledSinceLayout = true;
			ScheduleLayout();
		}

		public virtual void SmoothScrollToPosition(int position)
		{
			if (layout == null)
				return;
			// The jump is immediate: the state goes to settling, then on the next UI turn one
			// scrolled call with zero deltas and the idle state follow, where the library animates
			// the scroll over frames.
			SetScrollState(ScrollStateSettling);
			layout.ScrollToPosition(position);
			ScheduleLayout();
			new Handler(Looper.MainLooper).Post(() =>
			{
				DispatchOnScrolled(0, 0);
				SetScrollState(ScrollStateIdle);
			});
		}

		public override void ScrollBy(int x, int y)
		{
			if (layout == null)
				return;
			// Only listeners hear of the move; no child moves, unlike the library, which scrolls
			// the content through the layout manager.
			DispatchOnScrolled(x, y);
		}

		public override bool CanScrollVertically(int direction)
		{
			// The direction is ignored: any child makes both directions scrollable, while the
			// library answers false at the start or end of the content.
			return layout != null && layout.CanScrollVertically() && ChildCount > 0;
		}

		public override bool CanScrollHorizontally(int direction)
		{
			return layout != null && layout.CanScrollHorizontally() && ChildCount > 0;
		}

		public override bool OnInterceptTouchEvent(MotionEvent e)
		{
			// Touches are never intercepted, so drags never become scrolls as they do in the
			// library.
			return false;
		}

		// --- holders of the children ---

		public ViewHolder GetChildViewHolder(View child)
		{
			if (child == null)
				return null;
			return (child.LayoutParameters as LayoutParams)?.Holder;
		}

		public int GetChildAdapterPosition(View child)
		{
			var holder = GetChildViewHolder(child);
			return holder == null ? NoPosition : holder.AdapterPosition;
		}

		internal Recycler RecyclerForLayout
		{
			get { return recycler; }
		}

		internal void OnAdapterChange(Action<ViewHolder> adjust)
		{
			recycler.Adjust(adjust);
			ScheduleLayout();
		}

		// --- drawing (inert canvas) ---

		protected override void OnDraw(Canvas c)
		{
			foreach (var decoration in decorations.ToArray())
				decoration.OnDraw(c, this, state);
		}

		public override void Draw(Canvas c)
		{
			base.Draw(c);
			foreach (var decoration in decorations.ToArray())
				decoration.OnDrawOver(c, this, state);
		}
	}
}
