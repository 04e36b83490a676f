// Stand-in for Android.Text ITextWatcher, IInputFilter, InputTypes, TextUtils, TextPaint, Layout and the text event args (Mono.Android).
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Runtime;
using Java.Lang;

namespace Android.Text
{
	public interface INoCopySpan : IJavaObject
	{
	}

	public interface ITextWatcher : INoCopySpan
	{
		void AfterTextChanged(IEditable s);

		void BeforeTextChanged(ICharSequence s, int start, int count, int after);

		void OnTextChanged(ICharSequence s, int start, int before, int count);
	}

	public interface IInputFilter : IJavaObject
	{
		ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
	}

	// Keeps the text within a number of characters: what does not fit is cut, and nothing is let in once full.
	public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
	{
		public InputFilterLengthFilter(int max)
		{
			Max = max;
		}

		public int Max { get; }

		public ICharSequence FilterFormatted(ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
		{
			int keep = Max - (dest.Length() - (dend - dstart));
			if (keep <= 0)
				return new Java.Lang.String("");
			if (keep >= end - start)
				return null;
			keep += start;
			if (char.IsHighSurrogate(source.CharAt(keep - 1)))
			{
				--keep;
				if (keep == start)
					return new Java.Lang.String("");
			}
			return source.SubSequenceFormatted(start, keep);
		}
	}

	[Flags]
	public enum InputTypes
	{
		Null = 0,
		ClassText = 1,
		ClassNumber = 2,
		ClassPhone = 3,
		ClassDatetime = 4,
		MaskClass = 15,
		MaskVariation = 4080,
		TextFlagCapCharacters = 4096,
		TextFlagCapWords = 8192,
		TextFlagCapSentences = 16384,
		TextFlagMultiLine = 131072,
		TextFlagNoSuggestions = 524288,
		TextVariationUri = 16,
		TextVariationEmailAddress = 32,
		TextVariationPersonName = 96,
		TextVariationPassword = 128,
		TextVariationVisiblePassword = 144,
		NumberVariationPassword = 16,
		NumberFlagSigned = 4096,
		NumberFlagDecimal = 8192,
		DatetimeVariationDate = 16,
		DatetimeVariationTime = 32,
	}

	public class TextChangedEventArgs : EventArgs
	{
		public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
		{
			Text = text;
			Start = start;
			BeforeCount = beforeCount;
			AfterCount = afterCount;
		}

		public IEnumerable<char> Text { get; }

		public int Start { get; }

		public int BeforeCount { get; }

		public int AfterCount { get; }
	}

	public class AfterTextChangedEventArgs : EventArgs
	{
		public AfterTextChangedEventArgs(IEditable editable)
		{
			Editable = editable;
		}

		public IEditable Editable { get; }
	}

	public static class TextUtils
	{
		/// <summary>
		/// In this stub TruncateAt derives from Java.Lang.Object, so it has no Name(), Ordinal() or
		/// Values(), unlike Mono.Android, where it is a Java.Lang.Enum.
		/// </summary>
		public sealed class TruncateAt : Java.Lang.Object
		{
			readonly string name;

			TruncateAt(string name)
			{
				this.name = name;
			}

			public static TruncateAt Start { get; } = new TruncateAt("START");
			public static TruncateAt Middle { get; } = new TruncateAt("MIDDLE");
			public static TruncateAt End { get; } = new TruncateAt("END");
			public static TruncateAt Marquee { get; } = new TruncateAt("MARQUEE");

			public override string ToString()
			{
				return name;
			}
		}
	}

	public class TextPaint : Paint
	{
		public int LinkColor;
	}

	// The lines of a text view after a layout pass; nothing here lays out text, so views have none.
	public abstract class Layout : Java.Lang.Object
	{
		public abstract int GetEllipsisCount(int line);
	}
}
