// Stand-in for Android.Support.Design.Widget.TextInputLayout (Xamarin.Android.Support.Design): a labelled text field that holds its EditText, hint and error.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Support.Design.Widget
{
	using View = Android.Views.View;

	public class TextInputLayout : LinearLayout
	{
		public const int BoxBackgroundNone = 0;
		public const int BoxBackgroundFilled = 1;

		ICharSequence hint;
		ICharSequence error;
		bool errorEnabled;
		EditText editText;

		public TextInputLayout(Context context) : this(context, null)
		{
		}

		public TextInputLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0)
		{
		}

		public TextInputLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
		{
			Orientation = Orientation.Vertical;
			var values = AttributeValues.Of(attrs);
			string value;
			if (values.TryGetValue("hint", out value))
				hint = new Java.Lang.String(AttributeValues.ResolveString(context, value));
			if (values.TryGetValue("hintEnabled", out value))
				HintEnabled = AttributeValues.ParseBoolean(value, true);
			if (values.TryGetValue("hintAnimationEnabled", out value))
				HintAnimationEnabled = AttributeValues.ParseBoolean(value, true);
			if (values.TryGetValue("errorEnabled", out value))
				errorEnabled = AttributeValues.ParseBoolean(value, false);
		}

		protected TextInputLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		// The first EditText added becomes the field; its hint moves up to the layout.
		public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
		{
			var text = child as EditText;
			// A second EditText is added as an ordinary child here, where the real layout throws
			// IllegalArgumentException; the hint also moves up even when HintEnabled is false,
			// which the real layout does only with hints enabled.
			if (text != null && editText == null)
			{
				editText = text;
				if (hint == null && text.HintFormatted != null)
				{
					hint = text.HintFormatted;
					text.HintFormatted = null;
				}
			}
			base.AddView(child, index, @params);
		}

		public EditText EditText
		{
			get { return editText; }
		}

		public string Hint
		{
			get { return hint == null ? null : hint.ToString(); }
			set { hint = value == null ? null : new Java.Lang.String(value); }
		}

		public bool HintEnabled { get; set; } = true;

		public bool HintAnimationEnabled { get; set; } = true;

		public void SetHintTextAppearance(int resId)
		{
			HintTextAppearance = resId;
		}

		public int HintTextAppearance { get; private set; }

		public bool ErrorEnabled
		{
			get { return errorEnabled; }
			set
			{
				errorEnabled = value;
				if (!value)
					error = null;
			}
		}

		// Setting an error turns errors on; an empty error with errors off changes nothing.
		public string Error
		{
			get { return errorEnabled && error != null ? error.ToString() : null; }
			set { ErrorFormatted = value == null ? null : new Java.Lang.String(value); }
		}

		public ICharSequence ErrorFormatted
		{
			get { return errorEnabled ? error : null; }
			set
			{
				if (!errorEnabled)
				{
					if (value == null || value.Length() == 0)
						return;
					errorEnabled = true;
				}
				error = value == null || value.Length() == 0 ? null : value;
			}
		}

		public void SetErrorTextAppearance(int resId)
		{
			ErrorTextAppearance = resId;
		}

		public int ErrorTextAppearance { get; private set; }

		public int BoxBackgroundMode { get; private set; }

		public void SetBoxBackgroundMode(int boxBackgroundMode)
		{
			BoxBackgroundMode = boxBackgroundMode;
		}
	}
}
