// Stand-in for Android.Support.Design.Widget AppBarLayout and CoordinatorLayout (Xamarin.Android.Support.Design): the bar's children with their scroll flags, and behaviours that hear of the views they depend on after a layout pass.
using System;
using System.Reflection;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Android.Support.Design.Widget
{
	using View = Android.Views.View;

	public class AppBarLayout : LinearLayout
	{
		public AppBarLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = Orientation.Vertical;
		}

		public bool Expanded { get; private set; } = true;

		// How far the bar can scroll away: the heights of the children from the top while they scroll.
		public int TotalScrollRange
		{
			get
			{
				int range = 0;
				for (int i = 0; i < ChildCount; i++)
				{
					var child = GetChildAt(i);
					var lp = child.LayoutParameters as LayoutParams;
					int flags = lp == null ? 0 : lp.ScrollFlags;
					if ((flags & LayoutParams.ScrollFlagScroll) == 0)
						break;
					// Uses the laid-out height, where the real bar uses measured heights and also
					// subtracts a top system-window inset.
					range += child.Height + lp.TopMargin + lp.BottomMargin;
					if ((flags & LayoutParams.ScrollFlagExitUntilCollapsed) != 0)
					{
						range -= child.MinimumHeight;
						break;
					}
				}
				return Math.Max(0, range);
			}
		}

		public void SetExpanded(bool expanded)
		{
			SetExpanded(expanded, true);
		}

		public void SetExpanded(bool expanded, bool animate)
		{
			// Only records the flag and ignores animate; the real bar moves itself open or closed
			// through its behaviour.
			Expanded = expanded;
		}

		protected override ViewGroup.LayoutParams GenerateDefaultLayoutParams()
		{
			return new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);
		}

		public override ViewGroup.LayoutParams GenerateLayoutParams(IAttributeSet attrs)
		{
			return new LayoutParams(Context, attrs);
		}

		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
		{
			if (p is LinearLayout.LayoutParams)
				return new LayoutParams((LinearLayout.LayoutParams)p);
			if (p is MarginLayoutParams)
				return new LayoutParams((MarginLayoutParams)p);
			return new LayoutParams(p);
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is LayoutParams;
		}

		public new class LayoutParams : LinearLayout.LayoutParams
		{
			public const int ScrollFlagScroll = 1;
			public const int ScrollFlagExitUntilCollapsed = 2;
			public const int ScrollFlagEnterAlways = 4;
			public const int ScrollFlagEnterAlwaysCollapsed = 8;
			public const int ScrollFlagSnap = 16;

			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				string value;
				if (AttributeValues.Of(attrs).TryGetValue("layout_scrollFlags", out value))
				{
					foreach (var part in value.Split('|'))
					{
						switch (part.Trim())
						{
							case "scroll": ScrollFlags |= ScrollFlagScroll; break;
							case "exitUntilCollapsed": ScrollFlags |= ScrollFlagExitUntilCollapsed; break;
							case "enterAlways": ScrollFlags |= ScrollFlagEnterAlways; break;
							case "enterAlwaysCollapsed": ScrollFlags |= ScrollFlagEnterAlwaysCollapsed; break;
							case "snap": ScrollFlags |= ScrollFlagSnap; break;
						}
					}
				}
			}

			public LayoutParams(ViewGroup.LayoutParams p) : base(p)
			{
			}

			public LayoutParams(MarginLayoutParams source) : base(source)
			{
			}

			public LayoutParams(LinearLayout.LayoutParams source) : base(source)
			{
			}

			public int ScrollFlags { get; set; }
		}
	}

	public class CoordinatorLayout : ViewGroup
	{
		public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs)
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

		protected override ViewGroup.LayoutParams GenerateLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is MarginLayoutParams ? new LayoutParams((MarginLayoutParams)p) : new LayoutParams(p);
		}

		protected override bool CheckLayoutParams(ViewGroup.LayoutParams p)
		{
			return p is LayoutParams;
		}

		// After the children are placed, each behaviour hears of the siblings it depends on.
		protected override void OnLayout(bool changed, int l, int t, int r, int b)
		{
			// The base class places the children here; the real layout places them itself,
			// applying gravity, anchors and each behaviour's OnLayoutChild.
			base.OnLayout(changed, l, t, r, b);
			var all = Children;
			foreach (var child in all)
			{
				var behavior = (child.LayoutParameters as LayoutParams)?.Behavior;
				if (behavior == null)
					continue;
				// Every dependency is reported on every layout pass, in child order; the real
				// layout sorts children by dependency and reports only when a dependency has moved
				// or resized.
				foreach (var dependency in all)
					if (dependency != child && behavior.LayoutDependsOn(this, child, dependency))
						behavior.OnDependentViewChanged(this, child, dependency);
			}
		}

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
				string value;
				if (AttributeValues.Of(attrs).TryGetValue("layout_behavior", out value))
					Behavior = Behavior.Create(c, attrs, value);
			}

			public LayoutParams(MarginLayoutParams source) : base(source)
			{
			}

			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
			}

			public Behavior Behavior { get; set; }
		}

		public abstract class Behavior : Java.Lang.Object
		{
			protected Behavior(Context context, IAttributeSet attrs)
			{
			}

			// The class named by app:layout_behavior: its [Register] name or full name, made through its (Context, IAttributeSet) constructor.
			internal static Behavior Create(Context context, IAttributeSet attrs, string name)
			{
				if (name.StartsWith("@"))
					name = AttributeValues.ResolveString(context, name);
				if (name.StartsWith("."))
					name = context.PackageName + name;
				// A bare name with no dot gets no package here; the real layout prefixes it with
				// the widget package.
				var type = Components.FindByName(name, typeof(Behavior));
				var constructor = type == null ? null : type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
				if (constructor == null)
					throw new Java.Lang.RuntimeException("Could not inflate Behavior subclass " + name);
				return (Behavior)constructor.Invoke(new object[] { context, attrs });
			}

			public virtual bool LayoutDependsOn(CoordinatorLayout parent, Java.Lang.Object child, View dependency)
			{
				return false;
			}

			public virtual bool OnDependentViewChanged(CoordinatorLayout parent, Java.Lang.Object child, View dependency)
			{
				return false;
			}
		}
	}
}
