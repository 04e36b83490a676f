// Stand-in for Android.Text.Method (Mono.Android): movement methods and key listeners; a digits listener also limits what can be typed.
using System;
using System.Linq;
using Android.Runtime;
using Android.Text.Style;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Android.Text.Method
{
	public interface IMovementMethod : IJavaObject
	{
		bool OnTouchEvent(TextView widget, ISpannable text, MotionEvent e);
	}

	// A tap on a clickable span calls it; taps elsewhere are not handled.
	public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
	{
		public static IMovementMethod Instance { get; } = new LinkMovementMethod();

		public bool OnTouchEvent(TextView widget, ISpannable text, MotionEvent e)
		{
			if (e.Action != MotionEventActions.Up || text == null)
				return false;
			// The touch's x coordinate is used directly as the character offset, clamped to the
			// text length, where the library maps the touch through the text layout to find the
			// offset under it.
			int offset = (int)System.Math.Max(0, System.Math.Min(text.Length(), e.GetX()));
			var links = text.GetSpans(offset, offset, Class.FromType(typeof(ClickableSpan)));
			if (links.Length == 0)
				return false;
			((ClickableSpan)links[0]).OnClick(widget);
			return true;
		}
	}

	public interface IKeyListener : IJavaObject
	{
		InputTypes InputType { get; }

		bool OnKeyDown(View view, IEditable text, Keycode keyCode, KeyEvent e);
	}

	public abstract class NumberKeyListener : Java.Lang.Object, IKeyListener, IInputFilter
	{
		protected abstract char[] GetAcceptedChars();

		public abstract InputTypes InputType { get; }

		// Keeps only the accepted characters of what is typed or set.
		public virtual ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			var accepted = GetAcceptedChars();
			string part = source.ToString().Substring(start, end - start);
			if (part.All(c => accepted.Contains(c)))
				return null;
			return new Java.Lang.String(new string(part.Where(c => accepted.Contains(c)).ToArray()));
		}

		public virtual bool OnKeyDown(View view, IEditable text, Keycode keyCode, KeyEvent e)
		{
			char c = (char)e.UnicodeChar;
			if (c == 0 || !GetAcceptedChars().Contains(c))
				return false;
			var textView = view as TextView;
			int at = textView != null ? System.Math.Max(0, textView.SelectionStart) : text.Length();
			text.Replace(at, at, new Java.Lang.String(c.ToString()));
			return true;
		}
	}

	public class DigitsKeyListener : NumberKeyListener
	{
		readonly char[] accepted;

		DigitsKeyListener(string accepted)
		{
			this.accepted = accepted.ToCharArray();
		}

		public static DigitsKeyListener GetInstance(string accepted)
		{
			return new DigitsKeyListener(accepted);
		}

		protected override char[] GetAcceptedChars()
		{
			return accepted;
		}

		public override InputTypes InputType
		{
			get
			{
				var type = InputTypes.ClassNumber;
				if (Array.IndexOf(accepted, '-') >= 0 || Array.IndexOf(accepted, '+') >= 0)
					type |= InputTypes.NumberFlagSigned;
				if (Array.IndexOf(accepted, '.') >= 0 || Array.IndexOf(accepted, ',') >= 0)
					type |= InputTypes.NumberFlagDecimal;
				return type;
			}
		}
	}
}
