// Stand-in for the nested types of Android.Support.V7.Widget.RecyclerView (Xamarin.Android.Support.v7.RecyclerView): Adapter, ViewHolder, LayoutManager, Recycler, State, LayoutParams, ItemDecoration, OnScrollListener, ItemAnimator.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Support.V7.Widget
{
	using View = Android.Views.View;

	public partial class RecyclerView
	{
		public abstract class Adapter : Java.Lang.Object
		{
			readonly List<RecyclerView> attached = new List<RecyclerView>();
			bool hasStableIds;

			protected Adapter()
			{
			}

			internal void Attach(RecyclerView view)
			{
				attached.Add(view);
			}

			internal void Detach(RecyclerView view)
			{
				attached.Remove(view);
			}

			public abstract int ItemCount { get; }

			public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

			public abstract void OnBindViewHolder(ViewHolder holder, int position);

			public virtual void OnBindViewHolder(ViewHolder holder, int position, IList<Java.Lang.Object> payloads)
			{
				OnBindViewHolder(holder, position);
			}

			public virtual int GetItemViewType(int position)
			{
				return 0;
			}

			public virtual long GetItemId(int position)
			{
				return NoId;
			}

			public bool HasStableIds
			{
				get { return hasStableIds; }
				set { SetHasStableIds(value); }
			}

			public virtual void SetHasStableIds(bool hasStableIds)
			{
				if (attached.Count > 0)
					throw new Java.Lang.IllegalStateException("Cannot change whether this adapter has stable IDs while the adapter has registered observers.");
				this.hasStableIds = hasStableIds;
			}

			public ViewHolder CreateViewHolder(ViewGroup parent, int viewType)
			{
				var holder = OnCreateViewHolder(parent, viewType);
				if (holder.ItemView.Parent != null)
					throw new Java.Lang.IllegalStateException("ViewHolder views must not be attached when created. Ensure that you are not passing 'true' to the attachToRoot parameter of LayoutInflater.inflate(..., boolean attachToRoot)");
				holder.ItemViewType = viewType;
				return holder;
			}

			public void BindViewHolder(ViewHolder holder, int position)
			{
				holder.Position = position;
				if (hasStableIds)
					holder.ItemId = GetItemId(position);
				var payloads = holder.TakePayloads();
				holder.Bound = true;
				holder.Invalid = false;
				holder.Updated = false;
				OnBindViewHolder(holder, position, payloads);
			}

			public virtual void OnViewRecycled(Java.Lang.Object holder)
			{
			}

			public virtual void OnAttachedToRecyclerView(RecyclerView recyclerView)
			{
			}

			public virtual void OnDetachedFromRecyclerView(RecyclerView recyclerView)
			{
			}

			void Change(Action<ViewHolder> adjust)
			{
				foreach (var view in attached.ToArray())
					view.OnAdapterChange(adjust);
			}

			public void NotifyDataSetChanged()
			{
				Change(h => h.Invalid = true);
			}

			public void NotifyItemChanged(int position)
			{
				NotifyItemRangeChanged(position, 1, null);
			}

			public void NotifyItemRangeChanged(int positionStart, int itemCount)
			{
				NotifyItemRangeChanged(positionStart, itemCount, null);
			}

			public void NotifyItemRangeChanged(int positionStart, int itemCount, Java.Lang.Object payload)
			{
				Change(h =>
				{
					if (h.Position >= positionStart && h.Position < positionStart + itemCount)
					{
						h.Updated = true;
						h.AddPayload(payload);
					}
				});
			}

			public void NotifyItemInserted(int position)
			{
				NotifyItemRangeInserted(position, 1);
			}

			public void NotifyItemRangeInserted(int positionStart, int itemCount)
			{
				Change(h =>
				{
					if (h.Position >= positionStart)
						h.Move(h.Position + itemCount);
				});
			}

			public void NotifyItemRemoved(int position)
			{
				NotifyItemRangeRemoved(position, 1);
			}

			public void NotifyItemRangeRemoved(int positionStart, int itemCount)
			{
				Change(h =>
				{
					if (h.Position >= positionStart + itemCount)
						h.Move(h.Position - itemCount);
					else if (h.Position >= positionStart)
						h.Removed = true;
				});
			}

			public void NotifyItemMoved(int fromPosition, int toPosition)
			{
				Change(h =>
				{
					if (h.Position == fromPosition)
						h.Move(toPosition);
					else if (fromPosition < toPosition && h.Position > fromPosition && h.Position <= toPosition)
						h.Move(h.Position - 1);
					else if (fromPosition > toPosition && h.Position >= toPosition && h.Position < fromPosition)
						h.Move(h.Position + 1);
				});
			}
		}

		public abstract class ViewHolder : Java.Lang.Object
		{
			List<Java.Lang.Object> payloads;

			protected ViewHolder(View itemView)
			{
				ItemView = itemView ?? throw new Java.Lang.IllegalArgumentException("itemView may not be null");
			}

			protected ViewHolder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

			public View ItemView { get; set; }

			internal int Position = NoPosition;

			internal bool Bound;

			internal bool Invalid;

			internal bool Updated;

			internal bool Removed;

			internal RecyclerView Owner;

			internal void Move(int position)
			{
				OldPosition = Position;
				Position = position;
			}

			internal void AddPayload(Java.Lang.Object payload)
			{
				// A null payload drops the list, but a later non-null payload starts a new list,
				// so the next bind gets only that payload. In the library, once a full update is
				// requested, later payloads are ignored until the holder is bound.
				if (payload == null)
				{
					payloads = null;
					return;
				}
				if (payloads == null)
					payloads = new List<Java.Lang.Object>();
				payloads.Add(payload);
			}

			internal IList<Java.Lang.Object> TakePayloads()
			{
				var result = (IList<Java.Lang.Object>)payloads ?? new List<Java.Lang.Object>();
				payloads = null;
				return result;
			}

			public int AdapterPosition
			{
				get { return Owner == null || Removed || Invalid ? NoPosition : Position; }
			}

			public int LayoutPosition { get; internal set; } = NoPosition;

			public int OldPosition { get; private set; } = NoPosition;

			public long ItemId { get; internal set; } = NoId;

			public int ItemViewType { get; internal set; } = InvalidType;

			/// <summary>
			/// This is always true because the stub has no SetIsRecyclable, so every recycled
			/// holder goes to the pool.
			/// </summary>
			public bool IsRecyclable { get; private set; } = true;

			public override string ToString()
			{
				return "ViewHolder{position=" + Position + " id=" + ItemId + "}";
			}
		}

		public class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
			}

			public LayoutParams(MarginLayoutParams source) : base(source)
			{
			}

			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
			}

			public LayoutParams(LayoutParams source) : base((MarginLayoutParams)source)
			{
			}

			internal ViewHolder Holder;

			public int ViewLayoutPosition
			{
				get { return Holder == null ? NoPosition : Holder.LayoutPosition; }
			}
		}

		public class State : Java.Lang.Object
		{
			public int ItemCount { get; internal set; }

			public bool IsPreLayout { get; internal set; }
		}

		// Hands out the view of a position: the holder that showed it (unchanged, not bound again), else a recycled holder of its type bound anew, else a new one.
		public sealed class Recycler : Java.Lang.Object
		{
			readonly RecyclerView owner;
			readonly List<ViewHolder> attached = new List<ViewHolder>();
			readonly List<ViewHolder> scrap = new List<ViewHolder>();
			/// <summary>
			/// The pool is unbounded. The library's pool keeps five holders per view type by
			/// default and drops the rest.
			/// </summary>
			readonly List<ViewHolder> pool = new List<ViewHolder>();

			internal Recycler(RecyclerView owner)
			{
				this.owner = owner;
			}

			internal IEnumerable<ViewHolder> Attached
			{
				get { return attached.ToArray(); }
			}

			internal void Clear()
			{
				foreach (var holder in attached.Concat(scrap).Concat(pool))
					holder.Owner = null;
				attached.Clear();
				scrap.Clear();
				pool.Clear();
			}

			internal void Adjust(Action<ViewHolder> adjust)
			{
				foreach (var holder in attached.Concat(scrap).ToArray())
					adjust(holder);
			}

			internal void ScrapAll()
			{
				scrap.AddRange(attached);
				attached.Clear();
			}

			internal void RecycleScrap()
			{
				foreach (var holder in scrap.ToArray())
					Recycle(holder);
				scrap.Clear();
			}

			void Recycle(ViewHolder holder)
			{
				scrap.Remove(holder);
				attached.Remove(holder);
				// A view still in its parent is removed from it here. For a scrapped or attached
				// view, the library throws instead.
				var parent = holder.ItemView.Parent as ViewGroup;
				if (parent != null)
					parent.RemoveView(holder.ItemView);
				holder.Removed = false;
				holder.Invalid = true;
				holder.Position = NoPosition;
				holder.LayoutPosition = NoPosition;
				if (holder.IsRecyclable)
					pool.Add(holder);
				owner.GetAdapter()?.OnViewRecycled(holder);
			}

			public void RecycleView(View view)
			{
				var holder = owner.GetChildViewHolder(view);
				if (holder != null)
					Recycle(holder);
			}

			public View GetViewForPosition(int position)
			{
				var adapter = owner.GetAdapter();
				if (adapter == null)
					throw new Java.Lang.IllegalStateException("No adapter attached; skipping layout");
				if (position < 0 || position >= adapter.ItemCount)
					throw new Java.Lang.IndexOutOfBoundsException("Invalid item position " + position + "(" + position + "). Item count:" + adapter.ItemCount);
				int type = adapter.GetItemViewType(position);
				// Outside a layout pass (a layout manager measuring items) the shown children are not handed out: a new or pooled view is.
				var holder = (owner.computingLayout ? attached.FirstOrDefault(h => h.Position == position && !h.Invalid && !h.Removed && h.ItemViewType == type) : null)
					?? scrap.FirstOrDefault(h => h.Position == position && !h.Invalid && !h.Removed && h.ItemViewType == type);
				bool bind = holder == null || holder.Updated;
				if (holder == null)
				{
					// A scrapped holder that still shows another item stays for that item; only stale ones are taken.
					holder = scrap.FirstOrDefault(h => h.ItemViewType == type && (h.Invalid || h.Removed || h.Position >= adapter.ItemCount))
						?? pool.FirstOrDefault(h => h.ItemViewType == type);
					if (holder != null)
					{
						scrap.Remove(holder);
						pool.Remove(holder);
						holder.Removed = false;
					}
				}
				scrap.Remove(holder);
				if (holder == null)
					holder = adapter.CreateViewHolder(owner, type);
				holder.Owner = owner;
				if (!attached.Contains(holder))
					attached.Add(holder);
				if (bind)
					adapter.BindViewHolder(holder, position);
				var lp = holder.ItemView.LayoutParameters as LayoutParams;
				if (lp == null)
				{
					var existing = holder.ItemView.LayoutParameters;
					lp = existing == null ? (LayoutParams)owner.GenerateDefaultLayoutParams() : (LayoutParams)owner.GenerateLayoutParams(existing);
					holder.ItemView.LayoutParameters = lp;
				}
				lp.Holder = holder;
				return holder.ItemView;
			}
		}

		public abstract class LayoutManager : Java.Lang.Object
		{
			RecyclerView recyclerView;
			int measuredWidth, measuredHeight;

			protected LayoutManager()
			{
			}

			protected LayoutManager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
			{
			}

			internal void SetRecyclerView(RecyclerView view)
			{
				if (recyclerView != null && view == null)
					OnDetachedFromWindow(recyclerView, recyclerView.RecyclerForLayout);
				recyclerView = view;
				if (view != null)
					OnAttachedToWindow(view);
			}

			public abstract LayoutParams GenerateDefaultLayoutParams();

			public virtual void OnAttachedToWindow(RecyclerView view)
			{
			}

			public virtual void OnDetachedFromWindow(RecyclerView view, Recycler recycler)
			{
			}

			public virtual void OnAdapterChanged(Adapter oldAdapter, Adapter newAdapter)
			{
			}

			public virtual void OnLayoutChildren(Recycler recycler, State state)
			{
			}

			public virtual void OnLayoutCompleted(State state)
			{
			}

			public virtual void OnMeasure(Recycler recycler, State state, int widthSpec, int heightSpec)
			{
				recyclerView?.DefaultOnMeasure(widthSpec, heightSpec);
			}

			public void SetMeasuredDimension(int widthSize, int heightSize)
			{
				measuredWidth = widthSize;
				measuredHeight = heightSize;
				recyclerView?.SetMeasuredDimensionInternal(widthSize, heightSize);
			}

			public virtual void OnScrollStateChanged(int state)
			{
			}

			public virtual bool CanScrollVertically()
			{
				return false;
			}

			public virtual bool CanScrollHorizontally()
			{
				return false;
			}

			public virtual void ScrollToPosition(int position)
			{
			}

			internal virtual int FirstPositionForDispatch
			{
				get { return 0; }
			}

			public void AddView(View child)
			{
				AddView(child, -1);
			}

			public void AddView(View child, int index)
			{
				recyclerView?.AddLaidOutView(child, index);
			}

			public int ChildCount
			{
				get { return recyclerView == null ? 0 : recyclerView.ChildCount; }
			}

			public View GetChildAt(int index)
			{
				return recyclerView?.GetChildAt(index);
			}

			public int ItemCount
			{
				get { return recyclerView == null || recyclerView.GetAdapter() == null ? 0 : recyclerView.GetAdapter().ItemCount; }
			}

			public int GetPosition(View view)
			{
				var lp = view?.LayoutParameters as LayoutParams;
				return lp == null ? NoPosition : lp.ViewLayoutPosition;
			}

			public virtual View FindViewByPosition(int position)
			{
				for (int i = 0; i < ChildCount; i++)
				{
					var child = GetChildAt(i);
					var holder = recyclerView.GetChildViewHolder(child);
					if (holder != null && holder.LayoutPosition == position)
						return child;
				}
				return null;
			}

			public int PaddingLeft
			{
				get { return recyclerView == null ? 0 : recyclerView.PaddingLeft; }
			}

			public int PaddingTop
			{
				get { return recyclerView == null ? 0 : recyclerView.PaddingTop; }
			}

			public int PaddingRight
			{
				get { return recyclerView == null ? 0 : recyclerView.PaddingRight; }
			}

			public int PaddingBottom
			{
				get { return recyclerView == null ? 0 : recyclerView.PaddingBottom; }
			}

			public void RequestLayout()
			{
				recyclerView?.ScheduleLayout();
			}
		}

		public abstract class ItemDecoration : Java.Lang.Object
		{
			protected ItemDecoration()
			{
			}

			public virtual void GetItemOffsets(Rect outRect, View view, RecyclerView parent, State state)
			{
				outRect.Set(0, 0, 0, 0);
			}

			public virtual void OnDraw(Canvas c, RecyclerView parent, State state)
			{
			}

			public virtual void OnDrawOver(Canvas c, RecyclerView parent, State state)
			{
			}
		}

		public abstract class OnScrollListener : Java.Lang.Object
		{
			protected OnScrollListener()
			{
			}

			public virtual void OnScrollStateChanged(RecyclerView recyclerView, int newState)
			{
			}

			public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy)
			{
			}
		}

		/// <summary>
		/// This holds no animation logic, unlike the library's DefaultItemAnimator, which animates
		/// adds, removes, moves and changes.
		/// </summary>
		public abstract class ItemAnimator : Java.Lang.Object
		{
		}
	}

	public class DefaultItemAnimator : RecyclerView.ItemAnimator
	{
	}
}
