// Stand-in for Android.Views.ViewGroup, IViewParent and the layout params (Mono.Android): a view that holds children in order.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public interface IViewParent : IJavaObject
	{
		void RequestLayout();
	}

	public abstract partial class ViewGroup : View, IViewParent
	{
		readonly List<View> children = new List<View>();

		protected ViewGroup(Context context) : base(context)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public int ChildCount
		{
			get { return children.Count; }
		}

		public View GetChildAt(int index)
		{
			return index >= 0 && index < children.Count ? children[index] : null;
		}

		public override bool HasFocus
		{
			get { return IsFocused || FindFocus() != null; }
		}

		public override View FindFocus()
		{
			if (IsFocused)
				return this;
			foreach (var child in children)
			{
				var focus = child.FindFocus();
				if (focus != null)
					return focus;
			}
			return null;
		}

		public override void ClearFocus()
		{
			base.ClearFocus();
			FindFocus()?.ClearFocus();
		}

		public virtual bool ClipChildren { get; set; } = true;

		public void SetClipChildren(bool clipChildren)
		{
			ClipChildren = clipChildren;
		}

		public virtual void AddView(View child)
		{
			AddView(child, -1);
		}

		public virtual void AddView(View child, int index)
		{
			var lp = child.LayoutParameters;
			if (lp == null)
				lp = GenerateDefaultLayoutParams();
			AddView(child, index, lp);
		}

		public virtual void AddView(View child, LayoutParams @params)
		{
			AddView(child, -1, @params);
		}

		public virtual void AddView(View child, int index, LayoutParams @params)
		{
			if (child == null)
				throw new ArgumentNullException(nameof(child));
			if (child.parent != null)
				throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
			if (!CheckLayoutParams(@params))
				@params = GenerateLayoutParams(@params);
			child.LayoutParameters = @params;
			// An index above the child count appends the child here; the platform throws
			// IndexOutOfBoundsException for it and appends only for a negative index.
			if (index < 0 || index > children.Count)
				index = children.Count;
			children.Insert(index, child);
			child.parent = this;
			child.MergeTreeObserverInto(RootView);
			if (IsAttachedToWindow)
				child.DispatchAttachedToWindow();
			RequestLayout();
		}

		// Puts these children in this order: views that stay are moved without being detached (they keep focus and state),
		// views that go are removed and new ones added as AddView/RemoveView do.
		internal void ReplaceChildren(IList<View> ordered)
		{
			var keep = new HashSet<View>(ordered);
			for (int i = children.Count - 1; i >= 0; i--)
				if (!keep.Contains(children[i]))
					RemoveViewAt(i);
			var present = new HashSet<View>(children);
			var reordered = new List<View>();
			foreach (var view in ordered)
				if (present.Contains(view))
					reordered.Add(view);
			children.Clear();
			children.AddRange(reordered);
			for (int i = 0; i < ordered.Count; i++)
			{
				var view = ordered[i];
				if (present.Contains(view))
					continue;
				AddView(view, i, view.LayoutParameters ?? GenerateDefaultLayoutParams());
			}
			RequestLayout();
		}

		public virtual void RemoveView(View view)
		{
			int index = children.IndexOf(view);
			if (index >= 0)
				RemoveViewAt(index);
		}

		public virtual void RemoveViewAt(int index)
		{
			var child = children[index];
			bool attached = IsAttachedToWindow;
			if (child.HasFocus)
				child.ClearFocus();
			children.RemoveAt(index);
			child.parent = null;
			if (attached)
				child.DispatchDetachedFromWindow();
			RequestLayout();
		}

		public virtual void RemoveAllViews()
		{
			for (int i = children.Count - 1; i >= 0; i--)
				RemoveViewAt(i);
		}

		internal override View FindViewTraversal(int id)
		{
			if (Id == id)
				return this;
			foreach (var child in children.ToArray())
			{
				var found = child.FindViewTraversal(id);
				if (found != null)
					return found;
			}
			return null;
		}

		internal override IEnumerable<View> ChildrenForDispatch()
		{
			return children.ToArray();
		}

		// The children in order, for the containers built on this one.
		public IReadOnlyList<View> Children
		{
			get { return children.ToArray(); }
		}

		// --- layout params ---

		protected virtual LayoutParams GenerateDefaultLayoutParams()
		{
			return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
		}

		public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected virtual LayoutParams GenerateLayoutParams(LayoutParams p)
		{
			return p;
		}

		protected virtual bool CheckLayoutParams(LayoutParams p)
		{
			return p != null;
		}

		// --- measure and layout ---

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// The platform ViewGroup does not measure its children in this method; this stub
			// measures each child that is not Gone and wraps the largest one, plus padding.
			int maxWidth = 0, maxHeight = 0;
			foreach (var child in children)
			{
				if (child.Visibility == ViewStates.Gone)
					continue;
				MeasureChild(child, widthMeasureSpec, heightMeasureSpec);
				maxWidth = Math.Max(maxWidth, child.MeasuredWidth);
				maxHeight = Math.Max(maxHeight, child.MeasuredHeight);
			}
			maxWidth += PaddingLeft + PaddingRight;
			maxHeight += PaddingTop + PaddingBottom;
			SetMeasuredDimension(ResolveSize(Math.Max(maxWidth, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(maxHeight, SuggestedMinimumHeight), heightMeasureSpec));
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			// This method is abstract on the platform; here each child that is not Gone goes to
			// the top-left padding corner at its measured size, so children overlap.
			foreach (var child in children)
			{
				if (child.Visibility == ViewStates.Gone)
					continue;
				child.Layout(PaddingLeft, PaddingTop, PaddingLeft + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
			}
		}

		protected virtual void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
		{
			var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
			int childWidthMeasureSpec = GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp.Width);
			int childHeightMeasureSpec = GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom, lp.Height);
			child.Measure(childWidthMeasureSpec, childHeightMeasureSpec);
		}

		protected virtual void MeasureChildWithMargins(View child, int parentWidthMeasureSpec, int widthUsed, int parentHeightMeasureSpec, int heightUsed)
		{
			var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
			var mlp = lp as MarginLayoutParams;
			int horizontal = mlp == null ? 0 : mlp.LeftMargin + mlp.RightMargin;
			int vertical = mlp == null ? 0 : mlp.TopMargin + mlp.BottomMargin;
			int childWidthMeasureSpec = GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight + horizontal + widthUsed, lp.Width);
			int childHeightMeasureSpec = GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom + vertical + heightUsed, lp.Height);
			child.Measure(childWidthMeasureSpec, childHeightMeasureSpec);
		}

		public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
		{
			var specMode = MeasureSpec.GetMode(spec);
			int specSize = MeasureSpec.GetSize(spec);
			int size = Math.Max(0, specSize - padding);
			int resultSize = 0;
			MeasureSpecMode resultMode = MeasureSpecMode.Unspecified;
			switch (specMode)
			{
				case MeasureSpecMode.Exactly:
					if (childDimension >= 0)
					{
						resultSize = childDimension;
						resultMode = MeasureSpecMode.Exactly;
					}
					else if (childDimension == LayoutParams.MatchParent)
					{
						resultSize = size;
						resultMode = MeasureSpecMode.Exactly;
					}
					else if (childDimension == LayoutParams.WrapContent)
					{
						resultSize = size;
						resultMode = MeasureSpecMode.AtMost;
					}
					break;
				case MeasureSpecMode.AtMost:
					if (childDimension >= 0)
					{
						resultSize = childDimension;
						resultMode = MeasureSpecMode.Exactly;
					}
					else
					{
						resultSize = size;
						resultMode = MeasureSpecMode.AtMost;
					}
					break;
				// Here an unspecified parent gives a MatchParent or WrapContent child a size of 0;
				// for apps targeting API 23 and up, the platform passes the remaining size
				// instead.
				default:
					if (childDimension >= 0)
					{
						resultSize = childDimension;
						resultMode = MeasureSpecMode.Exactly;
					}
					break;
			}
			return MeasureSpec.MakeMeasureSpec(resultSize, resultMode);
		}

		// --- touches ---

		public virtual bool OnInterceptTouchEvent(MotionEvent ev)
		{
			return false;
		}

		public override bool DispatchTouchEvent(MotionEvent e)
		{
			if (OnInterceptTouchEvent(e))
				return base.DispatchTouchEvent(e);
			// Each event is hit-tested on its own; the platform sends a whole gesture to the child
			// that took its down event.
			for (int i = children.Count - 1; i >= 0; i--)
			{
				var child = children[i];
				if (child.Visibility != ViewStates.Visible)
					continue;
				if (e.GetX() >= child.Left && e.GetX() < child.Right && e.GetY() >= child.Top && e.GetY() < child.Bottom)
				{
					var local = MotionEvent.Obtain(e);
					local.OffsetLocation(ScrollX - child.Left, ScrollY - child.Top);
					if (child.DispatchTouchEvent(local))
						return true;
				}
			}
			return base.DispatchTouchEvent(e);
		}

		protected override void DispatchDraw(Canvas canvas)
		{
			// Children share the canvas with no offset to their position and no clipping, whatever
			// ClipChildren holds; the platform offsets and clips each child.
			foreach (var child in children.ToArray())
				if (child.Visibility == ViewStates.Visible)
					child.Draw(canvas);
		}

		// --- nested types ---

		public class LayoutParams : Java.Lang.Object
		{
			public const int MatchParent = -1;
			public const int WrapContent = -2;

			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public LayoutParams(LayoutParams source)
			{
				Width = source.Width;
				Height = source.Height;
			}

			public LayoutParams(Context c, IAttributeSet attrs)
			{
				var values = AttributeValues.Of(attrs);
				string value;
				// A missing layout_width or layout_height becomes WrapContent here, while the
				// platform inflater throws for it.
				values.TryGetValue("layout_width", out value);
				Width = AttributeValues.ParseLayoutSize(c, value, WrapContent);
				values.TryGetValue("layout_height", out value);
				Height = AttributeValues.ParseLayoutSize(c, value, WrapContent);
			}

			public int Width { get; set; }

			public int Height { get; set; }
		}

		public class MarginLayoutParams : LayoutParams
		{
			public MarginLayoutParams(int width, int height) : base(width, height)
			{
			}

			// The margins are copied too when the source has them.
			public MarginLayoutParams(LayoutParams source) : base(source)
			{
				var margins = source as MarginLayoutParams;
				if (margins != null)
					SetMargins(margins.LeftMargin, margins.TopMargin, margins.RightMargin, margins.BottomMargin);
			}

			public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				var values = AttributeValues.Of(attrs);
				string value;
				// Here the specific margins override layout_margin, and Start and End map to Left
				// and Right; on the platform layout_margin wins and Start and End follow the
				// layout direction.
				if (values.TryGetValue("layout_margin", out value))
					LeftMargin = TopMargin = RightMargin = BottomMargin = AttributeValues.ParseDimension(c, value);
				if (values.TryGetValue("layout_marginHorizontal", out value))
					LeftMargin = RightMargin = AttributeValues.ParseDimension(c, value);
				if (values.TryGetValue("layout_marginVertical", out value))
					TopMargin = BottomMargin = AttributeValues.ParseDimension(c, value);
				if (values.TryGetValue("layout_marginLeft", out value) || values.TryGetValue("layout_marginStart", out value))
					LeftMargin = AttributeValues.ParseDimension(c, value);
				if (values.TryGetValue("layout_marginRight", out value) || values.TryGetValue("layout_marginEnd", out value))
					RightMargin = AttributeValues.ParseDimension(c, value);
				if (values.TryGetValue("layout_marginTop", out value))
					TopMargin = AttributeValues.ParseDimension(c, value);
				if (values.TryGetValue("layout_marginBottom", out value))
					BottomMargin = AttributeValues.ParseDimension(c, value);
			}

			public int LeftMargin { get; set; }

			public int TopMargin { get; set; }

			public int RightMargin { get; set; }

			public int BottomMargin { get; set; }

			public int MarginEnd
			{
				get { return RightMargin; }
				set { RightMargin = value; }
			}

			public void SetMargins(int left, int top, int right, int bottom)
			{
				LeftMargin = left;
				TopMargin = top;
				RightMargin = right;
				BottomMargin = bottom;
			}
		}
	}
}
