// Stand-in for Android.Support.V7.Widget Toolbar, SearchView, SwitchCompat and AppCompatTextView (Xamarin.Android.Support.v7.AppCompat): titles, the search box with its text field, and the switch state.
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Support.V7.Widget
{
	public class Toolbar : ViewGroup
	{
		ICharSequence title;
		ICharSequence subtitle;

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
			// Both insets come from contentInsetStart or the 16dp default, and contentInsetEnd is
			// not read, unlike the library's Toolbar, which takes the end inset from its own
			// attribute.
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

	}

	// A search box: what is typed into its text field goes to the query listener.
	public class SearchView : LinearLayout, ICollapsibleActionView
	{
		IOnQueryTextListener queryListener;
		readonly EditText queryText;

		public SearchView(Context context) : this(context, null)
		{
		}

		public SearchView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public SearchView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			queryText = new EditText(context);
			// Only text changes are passed on; nothing here calls OnQueryTextSubmit, which the
			// library's SearchView calls when the query is submitted from the keyboard.
			queryText.TextChanged += (sender, e) => queryListener?.OnQueryTextChange(queryText.Text);
			AddView(queryText);
		}

		public void SetOnQueryTextListener(IOnQueryTextListener listener)
		{
			queryListener = listener;
		}

		public void OnActionViewExpanded()
		{
			queryText.RequestFocus();
		}

		public void OnActionViewCollapsed()
		{
			queryText.Text = "";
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
