// Stand-in for Android.Widget FrameLayout, LinearLayout, RelativeLayout and AbsoluteLayout (Mono.Android): containers with their own layout params; children are stacked when a layout pass runs.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
	public enum Orientation
	{
		Horizontal = 0,
		Vertical = 1,
	}

	public class FrameLayout : ViewGroup
	{
		public FrameLayout(Context context) : base(context)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public FrameLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
		}

		protected FrameLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams lp)
		{
			return new LayoutParams(lp);
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is LayoutParams;
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public const int UnspecifiedGravity = -1;

			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
			}

			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				string value;
				if (AttributeValues.Of(attrs).TryGetValue("layout_gravity", out value))
					Gravity = AttributeValues.ParseGravity(value, Gravity);
			}

			/// <summary>
			/// Read and kept, but nothing in FrameLayout places children by it, unlike Android,
			/// where it sets each child's position inside the frame.
			/// </summary>
			public GravityFlags Gravity { get; set; } = (GravityFlags)UnspecifiedGravity;
		}
	}

	public class LinearLayout : ViewGroup
	{
		Orientation orientation;

		public LinearLayout(Context context) : base(context)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0, 0)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0)
		{
		}

		public LinearLayout(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			if (values.TryGetValue("orientation", out value))
				orientation = value == "vertical" || value == "1" ? Orientation.Vertical : Orientation.Horizontal;
			if (values.TryGetValue("weightSum", out value))
				WeightSum = AttributeValues.ParseFloat(value, -1);
			if (values.TryGetValue("gravity", out value))
				Gravity = AttributeValues.ParseGravity(value, Gravity);
		}

		protected LinearLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		public Orientation Orientation
		{
			get { return orientation; }
			set
			{
				if (orientation == value)
					return;
				orientation = value;
				RequestLayout();
			}
		}

		public float WeightSum { get; set; } = -1;

		public GravityFlags Gravity { get; set; } = GravityFlags.Start | GravityFlags.Top;

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			if (orientation == Orientation.Horizontal)
				return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
			return new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams lp)
		{
			return new LayoutParams(lp);
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is LayoutParams;
		}

		// Children one after another along the orientation, each measured against what is left.
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// Weight, weightSum and both gravities play no part: each child keeps its own measured
			// size and sits at the start, e.g. in a vertical layout with an exact 300px height,
			// two wrap-content children of height 50 and weight 1 stay 50 each, where Android
			// stretches them to 150 each.
			int along = 0, across = 0;
			for (int i = 0; i < ChildCount; i++)
			{
				var child = GetChildAt(i);
				if (child.Visibility == ViewStates.Gone)
					continue;
				var lp = child.LayoutParameters as MarginLayoutParams;
				if (orientation == Orientation.Vertical)
				{
					MeasureChildWithMargins(child, widthMeasureSpec, 0, heightMeasureSpec, along);
					along += child.MeasuredHeight + (lp == null ? 0 : lp.TopMargin + lp.BottomMargin);
					across = Math.Max(across, child.MeasuredWidth + (lp == null ? 0 : lp.LeftMargin + lp.RightMargin));
				}
				else
				{
					MeasureChildWithMargins(child, widthMeasureSpec, along, heightMeasureSpec, 0);
					along += child.MeasuredWidth + (lp == null ? 0 : lp.LeftMargin + lp.RightMargin);
					across = Math.Max(across, child.MeasuredHeight + (lp == null ? 0 : lp.TopMargin + lp.BottomMargin));
				}
			}
			int width = (orientation == Orientation.Vertical ? across : along) + PaddingLeft + PaddingRight;
			int height = (orientation == Orientation.Vertical ? along : across) + PaddingTop + PaddingBottom;
			SetMeasuredDimension(ResolveSize(Math.Max(width, SuggestedMinimumWidth), widthMeasureSpec), ResolveSize(Math.Max(height, SuggestedMinimumHeight), heightMeasureSpec));
		}

		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			int position = orientation == Orientation.Vertical ? PaddingTop : PaddingLeft;
			for (int i = 0; i < ChildCount; i++)
			{
				var child = GetChildAt(i);
				if (child.Visibility == ViewStates.Gone)
					continue;
				var lp = child.LayoutParameters as MarginLayoutParams;
				int leftMargin = lp == null ? 0 : lp.LeftMargin, topMargin = lp == null ? 0 : lp.TopMargin;
				if (orientation == Orientation.Vertical)
				{
					int top = position + topMargin;
					child.Layout(PaddingLeft + leftMargin, top, PaddingLeft + leftMargin + child.MeasuredWidth, top + child.MeasuredHeight);
					position = top + child.MeasuredHeight + (lp == null ? 0 : lp.BottomMargin);
				}
				else
				{
					int left = position + leftMargin;
					child.Layout(left, PaddingTop + topMargin, left + child.MeasuredWidth, PaddingTop + topMargin + child.MeasuredHeight);
					position = left + child.MeasuredWidth + (lp == null ? 0 : lp.RightMargin);
				}
			}
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(int width, int height, float weight) : base(width, height)
			{
				Weight = weight;
			}

			public LayoutParams(ViewGroup.LayoutParams p) : base(p)
			{
			}

			public LayoutParams(LayoutParams source) : base(source)
			{
				Weight = source.Weight;
				Gravity = source.Gravity;
			}

			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				var values = AttributeValues.Of(attrs);
				string value;
				if (values.TryGetValue("layout_weight", out value))
					Weight = AttributeValues.ParseFloat(value, 0);
				if (values.TryGetValue("layout_gravity", out value))
					Gravity = AttributeValues.ParseGravity(value, Gravity);
			}

			public float Weight { get; set; }

			public GravityFlags Gravity { get; set; } = (GravityFlags)(-1);
		}
	}

	public enum LayoutRules
	{
		AlignParentBottom = 12,
		CenterInParent = 13,
	}

	public class RelativeLayout : ViewGroup
	{
		public const int True = -1;

		public RelativeLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return new LayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams lp)
		{
			return new LayoutParams(lp);
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is LayoutParams;
		}

		public new class LayoutParams : MarginLayoutParams
		{
			readonly int[] rules = new int[22];

			public LayoutParams(int w, int h) : base(w, h)
			{
			}

			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
			}

			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
			}

			/// <summary>
			/// Rules are only recorded; nothing in RelativeLayout positions children by them,
			/// unlike Android, which arranges each child from its rules.
			/// </summary>
			public void AddRule(LayoutRules verb)
			{
				rules[(int)verb] = True;
			}
		}
	}

	/// <summary>
	/// Has no LayoutParams of its own, so children carry no x and y, unlike Android's
	/// AbsoluteLayout, whose LayoutParams hold them.
	/// </summary>
	public class AbsoluteLayout : ViewGroup
	{
		public AbsoluteLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}
	}
}
