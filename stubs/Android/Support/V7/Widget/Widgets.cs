// Stand-in for Android.Support.V7.Widget Toolbar, SearchView, SwitchCompat and AppCompatTextView (Xamarin.Android.Support.v7.AppCompat): titles, query text and the switch state.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Support.V7.Widget
{
	using View = Android.Views.View;

	public class Toolbar : ViewGroup
	{
		ICharSequence title;
		ICharSequence subtitle;
		IOnClickListener navigationListener;

		public Toolbar(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			var values = AttributeValues.Of(attrs);
			string value;
			if (values.TryGetValue("title", out value))
				title = new Java.Lang.String(AttributeValues.ResolveString(context, value));
			if (values.TryGetValue("subtitle", out value))
				subtitle = new Java.Lang.String(AttributeValues.ResolveString(context, value));
			ContentInsetLeft = ContentInsetRight = values.TryGetValue("contentInsetStart", out value) ? AttributeValues.ParseDimension(context, value) : (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, 16, Resources.DisplayMetrics);
		}

		public string Title
		{
			get { return title == null ? null : title.ToString(); }
			set { title = value == null ? null : new Java.Lang.String(value); }
		}

		public string Subtitle
		{
			get { return subtitle == null ? null : subtitle.ToString(); }
			set { subtitle = value == null ? null : new Java.Lang.String(value); }
		}

		public int TitleTextColor { get; private set; }

		public void SetTitleTextColor(int color)
		{
			TitleTextColor = color;
		}

		public int ContentInsetLeft { get; private set; }

		public int ContentInsetRight { get; private set; }

		public Drawable NavigationIcon { get; set; }

		public void SetNavigationOnClickListener(IOnClickListener listener)
		{
			navigationListener = listener;
		}

		// A tap on the navigation (up) button.
		public bool PerformNavigationClick()
		{
			if (navigationListener == null)
				return false;
			navigationListener.OnClick(this);
			return true;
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

		public new class LayoutParams : MarginLayoutParams
		{
			public LayoutParams(int width, int height) : base(width, height)
			{
			}

			public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
			{
			}

			public LayoutParams(ViewGroup.LayoutParams source) : base(source)
			{
			}

			public LayoutParams(MarginLayoutParams source) : base(source)
			{
			}
		}
	}

	// A search box: typing into it (SetQuery) tells the query listener, submitting calls OnQueryTextSubmit.
	public class SearchView : LinearLayout, ICollapsibleActionView
	{
		ICharSequence query = new Java.Lang.String("");
		IOnQueryTextListener queryListener;

		public SearchView(Context context) : this(context, null)
		{
		}

		public SearchView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public SearchView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		public string Query
		{
			get { return query.ToString(); }
		}

		public void SetQuery(ICharSequence query, bool submit)
		{
			var newText = query ?? new Java.Lang.String("");
			bool changed = newText.ToString() != this.query.ToString();
			this.query = newText;
			if (changed)
				queryListener?.OnQueryTextChange(this.query.ToString());
			if (submit)
				queryListener?.OnQueryTextSubmit(this.query.ToString());
		}

		public void SetQuery(string query, bool submit)
		{
			SetQuery(new Java.Lang.String(query ?? ""), submit);
		}

		public void SetOnQueryTextListener(IOnQueryTextListener listener)
		{
			queryListener = listener;
		}

		public void OnActionViewExpanded()
		{
		}

		public void OnActionViewCollapsed()
		{
			SetQuery("", false);
			ClearFocus();
		}

		public interface IOnQueryTextListener : IJavaObject
		{
			bool OnQueryTextChange(string newText);

			bool OnQueryTextSubmit(string query);
		}
	}

	public class SwitchCompat : CompoundButton
	{
		public SwitchCompat(Context context) : this(context, null)
		{
		}

		public SwitchCompat(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public SwitchCompat(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}

		protected SwitchCompat(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}
	}

	public class AppCompatTextView : TextView
	{
		public AppCompatTextView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public AppCompatTextView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
		}
	}
}
